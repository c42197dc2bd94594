/*
 * Lets the user pick one of the saved bank cards to pay a given amount. The amount comes from the
 * intent and is shown with the currency string. A nested adapter lists one row per saved card plus
 * a trailing "other card" row. Tapping a saved card row sets SelectedCard on the activity, and the
 * pay button passes that card to the backend and does nothing until one is chosen. The item
 * decorator pads only the saved card rows.
 */
using Android.App;
using Android.Graphics;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using Frontend.Activities.Main;
using Frontend.Customviews;
using Frontend.Helpers;
using System.Collections.Generic;
using System.Linq;
using Android.Content.PM;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views.Animations;
using BackendLibrary.LogFolder;

namespace Frontend.Activities.Billing
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public partial class CardsPaymentActivity : BaseActivity
    {
        private List<BankCard> _bankCards;

        /// <summary>
        /// Null until a saved card row is tapped. The adapter writes it through SelectedCard and
        /// the pay button handler reads it.
        /// </summary>
        private BankCard _selectedCard;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView (Resource.Layout.activity_cardpayment);

            SupportActionBar.SetDisplayHomeAsUpEnabled (true);

            _showPointsAction = false;

            // The title is singular for exactly one saved card and asks the user to select for any
            // other count, including zero.
            SupportActionBar.Title = Engine.Instance.PaymentProcessingModel.BankCards.Count == 1 ?
                BackendLibrary.Utils.i18n.I18N.YOUR_BANK_CARD : BackendLibrary.Utils.i18n.I18N.SELECT_BANK_CARD;

            // Defaults to 0 when the SUM_INPUT_AMOUNT extra is missing.
            var paymentAmount = Intent.GetDoubleExtra("SUM_INPUT_AMOUNT", 0);
            // payment sum
            var sumInputText = FindViewById<StyledEditText>(Resource.Id.etSumInput);
            // Uses the double's default string form, e.g. 150.5 becomes "150.5" followed by the
            // currency string.
            sumInputText.Text = paymentAmount + LpBackend.Instance.CurrencyString;
            sumInputText.SetLpSumInputStyle();

            // cards list
            var cardsList = FindViewById<RecyclerView> (Resource.Id.rvPaymentOptions);

            var adapter = new PaymentCardsAdapter(this);

            var layoutManager = new LinearLayoutManager (this);
            cardsList.SetLayoutManager (layoutManager);
            cardsList.AddItemDecoration (new PaymentCardsItemDecorator(this));
            cardsList.SetAdapter (adapter);

            NavigationButtons = FindViewById<NavigationButtonsView> (Resource.Id.navigationButtonsLinearLayout);
            NavigationButtons.SetOneLongAccentButton (BackendLibrary.Utils.i18n.I18N.PAY.ToUpper (), delegate
            {
				// This check keeps the backend from being called before any card is selected.
				if (_selectedCard != null)
				{
	                LpBackend.Instance.OnSelectBankCardForPayment (_selectedCard);
				}
            });
        }

        public BankCard SelectedCard
        {
            get { return _selectedCard; }
            set { _selectedCard = value; }
        }

        /// <summary>
        /// Gives saved card rows 8 dp of space on the left, right and bottom; every other row gets
        /// none.
        /// </summary>
        public class PaymentCardsItemDecorator : RecyclerView.ItemDecoration
        {
            private int _padding;

            public PaymentCardsItemDecorator(Context context) : base ()
            {
                // Converted to pixels once for the device density and truncated, e.g. 24 px at
                // density 3.0.
                _padding = (int)TypedValue.ApplyDimension(Android.Util.ComplexUnitType.Dip, 8, context.Resources.DisplayMetrics);
            }

            public override void GetItemOffsets(Android.Graphics.Rect outRect, View view, RecyclerView parent, RecyclerView.State state)
            {
                // This matches the row view's own id, so it relies on the saved card row's root
                // view having the id PaymentCardsCardDescription.
                if (view.Id == Resource.Id.PaymentCardsCardDescription)
                {
                    outRect.Set (_padding, 0, _padding, _padding);
                    return;
                }

                outRect.Set (0, 0, 0, 0);
            }
        }

        private partial class PaymentCardsAdapter : UniversalRecyclerAdapter<BankCard>
        {
            private CardsPaymentActivity _paymentActivity;

            /// <summary>
            /// Rebuilt from the engine's current BankCards. Each item's type is the resource id
            /// that ProceedWithItem later branches on.
            /// </summary>
            protected override IList<UniversalRecyclerAdapter<BankCard>.AdapterItem> GetAdapterItemList()
            {
                var items = new List<AdapterItem> ();
                foreach(var card in Engine.Instance.PaymentProcessingModel.BankCards)
                {
                    items.Add (new AdapterItem(card, Resource.Id.PaymentCardsCardDescription));
                }

                // This final row has no card behind it, and ProceedWithItem never reads dataItem
                // for its type.
                items.Add (new AdapterItem(null, Resource.Id.PaymentAlternativeCardsCardDescription));

                return items;
            }

            protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, BankCard dataItem)
            {
                if (itemType == Resource.Id.PaymentCardsCardDescription)
                {
                    viewHolder.FindViewById<TextView> (Resource.Id.tvSavedCardNumber).Text = dataItem.CardMask;

                    var arrow = viewHolder.FindViewById<TextView> (Resource.Id.tvSavedCardArrow);

                    // The icon font is loaded for each bound row, and the arrow glyph is drawn
                    // from it.
                    arrow.SetTypeface (FontsLoader.LoadTypeface(arrow.Context, FontsLoader.IconFontFilename), TypefaceStyle.Normal);
                    arrow.Text = "l";

                    int iconResourceId = -1;
                    // The card type is derived from the masked number, and only Visa, MasterCard
                    // and Maestro map to a drawable.
                    switch (LpBackendUtils.GetCardType(dataItem.CardMask))
                    {
                        case LpBackendUtils.CardType.Visa:
                            iconResourceId = Resource.Drawable.Visa;
                            break;
                        case LpBackendUtils.CardType.MasterCard:
                            iconResourceId = Resource.Drawable.MasterCard;
                            break;
                        case LpBackendUtils.CardType.Maestro:
                            iconResourceId = Resource.Drawable.Maestro;
                            break;
                    }
                    viewHolder.FindViewById<ImageView>(Resource.Id.ivCardType).SetImageResource(iconResourceId);

                    viewHolder.FindViewById<View> (Resource.Id.cardsPaymentItemDescription).SetOnClickListener (this);
                    // The tag carries BankCardId so OnClick can find the card again in the
                    // engine's list.
                    viewHolder.FindViewById<View> (Resource.Id.cardsPaymentItemDescription).SetTag (Resource.Id.CahcedObjectsContainerTagId, dataItem.BankCardId);
                }

                if (itemType == Resource.Id.PaymentAlternativeCardsCardDescription)
                {
                    viewHolder.FindViewById<TextView> (Resource.Id.tvOtherCardText).Text = "Other card";
                    // The adapter listens here too, but OnClick handles only
                    // cardsPaymentItemDescription, so a tap on this text makes no selection.
                    viewHolder.FindViewById<TextView> (Resource.Id.tvOtherCardText).SetOnClickListener(this);
                }
            }

            public override void OnClick(View v)
            {
                switch(v.Id)
                {
                    case Resource.Id.cardsPaymentItemDescription:
                    {
                        var id = System.Convert.ToInt32 (v.GetTag (Resource.Id.CahcedObjectsContainerTagId).ToString ());
                        // FirstOrDefault gives null when no card has that id, and the pay button
                        // then does nothing.
                        _paymentActivity.SelectedCard = Engine.Instance.PaymentProcessingModel.BankCards.FirstOrDefault (bankCard => bankCard.BankCardId == id);
                    }
                        break;
                }
            }
        }
    }
}
