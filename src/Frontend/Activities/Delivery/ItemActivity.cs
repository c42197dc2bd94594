/*
 * Detail screen for one delivery menu item, showing its image, preview text, HTML description and
 * price. When the delivery feature is on, it also shows controls for adding the item to the cart
 * and changing its count. OnCreate builds the views once, and OnStart writes the item's current
 * count, price and feature state into them each time the screen is shown. OnContentUpdated
 * refreshes the views when content changes and loads the big image once an update names this item.
 * The plus and minus controls send the new count to the backend and refresh the cart bar.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BackendLibrary.Backend.ModelFolder;
using Frontend.Activities.Main;
using Frontend.Helpers;
using Consts = Frontend.Helpers.Consts;

namespace Frontend.Activities.Delivery
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait, ParentActivity = typeof (CategoryActivity))]
    [MetaData("android.support.PARENT_ACTIVITY", Value = "frontend.activities.CategoryActivity")]
    public class ItemActivity : BaseDelivery
    {
        private MenuCard _menuItem;
        private ImageView _itemImage;

        private TextView _increaseAmount;
        private TextView _decreaseAmount;
        private TextView _amount;
        private TextView _itemPrice;
        private LinearLayout _itemsControlContainer;

        private TextView _addToCartButton;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView (Resource.Layout.activity_item);

            SupportActionBar.SetDisplayHomeAsUpEnabled (true);

            _showPointsAction = false;

            // A missing extra gives -1. If the backend has no item for that id, the screen closes
            // before any view is touched.
            var menuItemId = Intent.GetIntExtra ("DELIVERY_MENU_ITEM_ID", -1);
            _menuItem =  BackendLibrary.LpBackend.Instance.GetMenuItem (menuItemId);

            if(_menuItem == null)
            {
                Finish ();
                return;
            }

            _itemPrice = FindViewById<TextView> (Resource.Id.tvItemPrice);
            _itemsControlContainer = FindViewById<LinearLayout> (Resource.Id.ItemControlLayout);
            _increaseAmount = FindViewById<TextView> (Resource.Id.ItemsPlusCount);
            _increaseAmount.Click += OnIncreaseAmount;
            _decreaseAmount = FindViewById<TextView> (Resource.Id.ItemsMinusCount);
            _decreaseAmount.Click += OnDecreaseAmount;
            _amount = FindViewById<TextView> (Resource.Id.ItemsCount);
            _amount.Text = _menuItem.OrderCount.ToString ();

            _addToCartButton = FindViewById<TextView> (Resource.Id.tvItemsAddToCartContainer);
            _addToCartButton.Text = BackendLibrary.Utils.i18n.I18N.MENU_ITEM_ADD_TO_CART.ToUpper ();
            _addToCartButton.Click+= delegate
            {
                BackendLibrary.LpBackend.Instance.OnClickedAddToCartButtonOnMenuItemScreen (_menuItem);
            };

            _itemImage = FindViewById<ImageView> (Resource.Id.ivItemImage);
            var screenWidth = BackendLibrary.LpBackend.Instance.PlatformConfiguration.GetScreenWidthPx ();
            _itemImage.LayoutParameters.Width = screenWidth;
            // The image spans the full screen width at a 3:2 ratio, e.g. 1080 px wide gives 720 px
            // high.
            _itemImage.LayoutParameters.Height = (int)(2.0f / 3.0f * screenWidth);
            FindViewById<TextView> (Resource.Id.tvPreviewText).Text = _menuItem.PreviewText;
            var description = FindViewById<TextView> (Resource.Id.Description);
            description.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
            LoadHtmlToTextView (_menuItem.Description, description);
            // The image is loaded here only if it is already available; otherwise OnContentUpdated
            // loads it when an update with this item's CARD_ID arrives.
            if (_menuItem.BigImage.IsLoaded ())
            {
                LoadLPImage (_itemImage, _menuItem.BigImage, Consts.ImageTypesToLoad.ImageView);
            }

            InitCartBar ();

            BackendLibrary.LpBackend.Instance.ShowDeliveryCartIfNeeded ();
        }

        /// <summary>
        /// Wraps the fragment in an HTML document whose font style uses the channels of the
        /// dark_gray_shadow colour, then parses it into styled text with Html.FromHtml.
        /// </summary>
        private void LoadHtmlToTextView(string text, TextView textView)
        {
            var textColor = Resources.GetColor (Resource.Color.dark_gray_shadow);
            var htmlText =
                @"<!DOCTYPE HTML PUBLIC ""-//W3C//DTD HTML 4.01//EN""
   ""http://www.w3.org/TR/html4/strict.dtd""><html><head></head><body><font style='color: rgba(" + textColor.R + "," + textColor.G + "," + textColor.B + "," + textColor.A + @")''>"+ text + "</font></body></html>";

            // Clearing first makes each call, including those from OnContentUpdated, replace the
            // description instead of appending to it.
            textView.Text = "";
            textView.Append (Android.Text.Html.FromHtml(htmlText));
            textView.LinksClickable = true;
            textView.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
        }


        protected override void OnStart()
        {
            base.OnStart ();
            // Re-read on every start so the label matches the item's current OrderCount.
            _amount.Text = _menuItem.OrderCount.ToString ();
            
            if (_menuItem.PriceVisible)
            {
                _itemPrice.Text = _menuItem.PriceWithCurrency;
                FindViewById (Resource.Id.tvItemPrice)
                    .Visibility = Android.Views.ViewStates.Visible;
            }
            else
                FindViewById (Resource.Id.tvItemPrice)
                    .Visibility = Android.Views.ViewStates.Gone;
            // This runs after the PriceVisible branch, so its text overrides PriceWithCurrency. An
            // empty result makes the price Invisible, so it keeps its space.
            UpdatePriceContainer ();
            
            if(BackendLibrary.LpBackend.Instance.IsFeatureActive("delivery"))
            {
                FindViewById<Android.Views.View> (Resource.Id.llAddToCartContainer).Visibility = Android.Views.ViewStates.Visible;

                // With delivery on, an item already in the cart (count above 0) shows the
                // plus/minus control; otherwise it shows the add-to-cart button.
                if(_menuItem.OrderCount > 0)
                {
                    ShowDeliveryAddRemoveControl ();
                }
                else
                {
                    ShowDeliveryAddToCartControl ();
                }
            }
            else
            {
                FindViewById<Android.Views.View> (Resource.Id.llAddToCartContainer).Visibility = Android.Views.ViewStates.Gone;
            }
            
            // The price container is hidden only when delivery is off and the price is hidden;
            // either one alone keeps it visible.
            if (!BackendLibrary.LpBackend.Instance.IsFeatureActive ("delivery")
                && !_menuItem.PriceVisible)
            {
                FindViewById (Resource.Id.vgItemPricesContainer)
                    .Visibility = Android.Views.ViewStates.Gone;
            }
            else
            {
                FindViewById (Resource.Id.vgItemPricesContainer)
                    .Visibility = Android.Views.ViewStates.Visible;
            }
        }

        public void ShowDeliveryAddToCartControl()
        {
            _addToCartButton.Visibility = Android.Views.ViewStates.Visible;
            _itemsControlContainer.Visibility = Android.Views.ViewStates.Gone;
        }

        public void ShowDeliveryAddRemoveControl()
        {
            _addToCartButton.Visibility = Android.Views.ViewStates.Gone;
            _itemsControlContainer.Visibility = Android.Views.ViewStates.Visible;
            _amount.Text = _menuItem.OrderCount.ToString ();
        }

        private void OnIncreaseAmount(object sender, EventArgs eventArgs)
        {
            // The count is capped at 99, and a tap at 99 changes nothing.
            if (_menuItem.OrderCount == 99)
                return;

            int newCount = _menuItem.OrderCount + 1;

            // Sends the new count to the backend, then sets the label straight from newCount.
            BackendLibrary.LpBackend.Instance.ApplyItemCountToCart (_menuItem.Id, newCount);
            _amount.Text = newCount.ToString ();
            UpdateCartBar ();
        }

        private void OnDecreaseAmount(object sender, System.EventArgs eventArgs)
        {
            // The count stops at 0. Reaching 0 leaves the plus/minus control on screen until the
            // next OnStart switches back to the add button.
            if (_menuItem.OrderCount == 0)
                return;

            int newCount = _menuItem.OrderCount - 1;

            BackendLibrary.LpBackend.Instance.ApplyItemCountToCart (_menuItem.Id, newCount);
            _amount.Text = newCount.ToString ();
            UpdateCartBar ();
        }


        private void UpdatePriceContainer ()
        {
            bool strikethrough;
            var text = _menuItem.GetPriceTextToShow(out strikethrough);
            if (string.IsNullOrEmpty (text))
            {
                _itemPrice.Visibility = Android.Views.ViewStates.Invisible;
            }
            else
            {
                _itemPrice.Text = text;
                _itemPrice.Visibility = Android.Views.ViewStates.Visible;
            }
        }

        protected override void OnContentUpdated (Bundle bundle = null)
        {
            // Both conditions must hold: the big image is loaded and the bundle's CARD_ID equals
            // this item's id. The item is then fetched again, and the image comes from that fresh
            // copy.
            if(_menuItem.BigImage.IsLoaded ()
                && bundle != null && bundle.GetInt ("CARD_ID") == _menuItem.Id)
            {
                _menuItem = BackendLibrary.LpBackend.Instance.GetMenuItem (_menuItem.Id);
                LoadLPImage (_itemImage, _menuItem.BigImage, Consts.ImageTypesToLoad.ImageView);
            }
            UpdateCartBar ();

            FindViewById<TextView> (Resource.Id.tvPreviewText).Text = _menuItem.PreviewText;

            // A null price becomes empty text. Visibility follows PriceVisible, but
            // UpdatePriceContainer below may replace both.
            _itemPrice.Text = _menuItem.PriceWithCurrency ?? "";
            _itemPrice.Visibility = _menuItem.PriceVisible ?  Android.Views.ViewStates.Visible : Android.Views.ViewStates.Gone;
            LoadHtmlToTextView ( _menuItem.Description, FindViewById<TextView> (Resource.Id.Description));
            UpdatePriceContainer ();
        }
    }
}
