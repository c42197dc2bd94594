/*
 * Lists the user's saved bank cards so one can be chosen for payment, with a button to pay with
 * another card instead. A two-column grid shows a full-width header at position 0, followed by one
 * cell per card in the order the backend's payment model holds them. The nested adapter builds its
 * items from that model, assigns stable ids, and binds each card's mask, icon and delete button.
 * It tags both clickable views with the card id so OnClick can look the card up again and forward
 * a select or delete to the backend. The adapter's Update runs on every start and whenever
 * OnContentUpdated is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Utils.i18n;
using Frontend.Customviews;
using Frontend.Helpers;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait, LaunchMode = Android.Content.PM.LaunchMode.SingleTop)]
    public partial class BankCardListActivity : BaseActivity
    {
        private RecyclerView _bankCardList;
        private BankCardListAdapter _bankCardListAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.BankCardListLayout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.PAYMENT;
            _showPointsAction = false;
            NavigationButtons = FindViewById<NavigationButtonsView>(Resource.Id.navigationButtons);
            _bankCardList = FindViewById<RecyclerView>(Resource.Id.bankCardList);
            
            // Created without data; OnStart calls Update before the list is first shown.
            _bankCardListAdapter = new BankCardListAdapter(null);
            // Stable ids are supplied by GetItemId in the adapter below.
            _bankCardListAdapter.HasStableIds = true;
            _bankCardList.HasFixedSize = true;
            GridLayoutManager layoutManager = new GridLayoutManager(this, 2);
            // MySpanLookup gives position 0, the header that GetAdapterItemList adds first, both
            // spans; every card takes one span, so cards sit two per row.
            layoutManager.SetSpanSizeLookup(new MySpanLookup());
            _bankCardList.SetLayoutManager(layoutManager);
            _bankCardList.SetAdapter(_bankCardListAdapter);

            NavigationButtons.SetOneLongAccentButton(I18N.USE_OTHER_CREDIT_CARD.ToUpper(), (sender, args) => LpBackend.Instance.OnClickedUseOtherBankCardForPayment());
        }

        private class MySpanLookup : GridLayoutManager.SpanSizeLookup
        {
            public override int GetSpanSize(int position)
            {
                if (position == 0)
                    return 2;
                else
                    return 1;
            }
        }

        protected override void OnStart()
        {
            base.OnStart();

            // Runs on every start, including a return to this single-top activity, not only on
            // first creation.
            _bankCardListAdapter.Update(-1);
        }

        protected override void OnContentUpdated(Bundle param = null)
        {
            _bankCardListAdapter.Update(-1);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        #region auxiliary

        private partial class BankCardListAdapter : UniversalRecyclerAdapter<BankCard>
        {
            private int _cardWidth;
            private int _cardHeight;

            /// <summary>
            /// The header gets id 1 and each card BankCardId * 10 + 2, so card ids end in 2 and
            /// cannot equal the header's; card 7 gets 72. A position outside _items returns -1
            /// instead of throwing.
            /// </summary>
            public override long GetItemId(int position)
            {
                try
                {
                    var item = _items[position];
                    if (item.ItemType == Resource.Id.bankCardListHeaderView)
                        return 1;

                    if (item.ItemType == Resource.Id.bankCardListItemView)
                        return item.DataItem.BankCardId * 10 + 2;
                }
                catch (ArgumentOutOfRangeException)
                {
                }
                return -1;
            }

            /// <summary>
            /// The header item carries a null data item, which FindDataItemById relies on to skip
            /// it.
            /// </summary>
            protected override IList<AdapterItem> GetAdapterItemList()
            {
                List<AdapterItem> items = new List<AdapterItem>();

                items.Add(new AdapterItem(null, Resource.Id.bankCardListHeaderView));
                foreach (var card in LpBackend.Instance.PaymentProcessingModel.BankCards)
                    items.Add(new AdapterItem(card, Resource.Id.bankCardListItemView));

                return items;
            }

            protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, BankCard dataItem)
            {
                if (itemType == Resource.Id.bankCardListHeaderView)
                {
                    var tv = viewHolder.ItemView as TextView;
                    tv.Text = I18N.CHOOSE_CREDIT_CARD_FOR_PAYMENT;
                }
                else if (itemType == Resource.Id.bankCardListItemView)
                {
                    // The mask view is the tap target for choosing the card and is resized to the
                    // adapter's card width and height.
                    var btBankCard = viewHolder.FindViewById<View>(Resource.Id.bankCardMask);
                	var layoutParams = btBankCard.LayoutParameters;
                	layoutParams.Width = _cardWidth;
                	layoutParams.Height = _cardHeight;
                    var bankCardMaskView = viewHolder.FindViewById<TextView>(Resource.Id.cardNumberInput);
                    var deleteButton = viewHolder.FindViewById<TextView>(Resource.Id.deleteButton);
                    var iconBankPs = viewHolder.FindViewById<ImageView>(Resource.Id.iconBankPs);

                    bankCardMaskView.Text = dataItem.CardMask;
					// The cross is a glyph of the icon font, so the typeface has to be set for it
					// to render as an icon.
					deleteButton.SetTypeface (FontsLoader.LoadTypeface (deleteButton.Context, FontsLoader.IconFontFilename), TypefaceStyle.Normal);
					deleteButton.Text = FontsLoader.IconFontSymbols.Cross;
                    // Card types other than Visa, MasterCard and Maestro leave the ImageView's
                    // existing image untouched.
                    switch (LpBackendUtils.GetCardType(dataItem.CardMask))
                    {
                        case LpBackendUtils.CardType.Visa:
                            iconBankPs.SetImageResource(Resource.Drawable.icon_ps_visa);
                            break;
                        case LpBackendUtils.CardType.MasterCard:
                            iconBankPs.SetImageResource(Resource.Drawable.icon_ps_mastercard);
                            break;
                        case LpBackendUtils.CardType.Maestro:
                            iconBankPs.SetImageResource(Resource.Drawable.icon_ps_maestro);
                            break;
                    }

                    // Both views carry the card id so OnClick can map a tap back to its card; the
                    // adapter itself is the click listener.
                    deleteButton.SetTag(Resource.String.Key_Card_Id, dataItem.BankCardId);
                    btBankCard.SetTag(Resource.String.Key_Card_Id, dataItem.BankCardId);
                    deleteButton.SetOnClickListener(this);
                    btBankCard.SetOnClickListener(this);
                }
            }

            public override void OnClick(View v)
            {
                // The tag is set on both clickable views in ProceedWithItem, and v.Id tells which
                // one was tapped.
                int bankCardId = (int)v.GetTag(Resource.String.Key_Card_Id);
                // Null when no current item has that id; that null is then passed on to the
                // backend.
                var bankCard = FindDataItemById(bankCardId);

                switch (v.Id)
                {
                    case Resource.Id.bankCardMask:
                        LpBackend.Instance.OnSelectBankCardForPayment(bankCard);
                        break;
                    case Resource.Id.deleteButton:
                        LpBackend.Instance.OnClickedDeleteBankCardButton(bankCard);
                        break;
                }

            }

            private BankCard FindDataItemById(int dataItemId)
            {
                // Scans the current items, skipping the header's null data item, and returns the
                // first card with a matching id, or null if none matches.
                return _items.Where(adapterItem => adapterItem.DataItem != null && adapterItem.DataItem.BankCardId == dataItemId).Select(adapterItem => adapterItem.DataItem).FirstOrDefault();
            }
        }
        #endregion
    }
}
