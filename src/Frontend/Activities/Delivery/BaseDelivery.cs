/*
 * Drives the delivery cart bar shared by delivery screens. InitCartBar finds the bar and hides it
 * when the backend reports the "delivery" feature inactive. Otherwise it labels the bar, wires its
 * tap to the backend and leaves it disabled. ShowCartBar and HideCartBar refresh the bar's text
 * from the backend and enable or disable its tap and labels, and OnResume asks the backend whether
 * the cart should be shown. The two ShowDelivery... methods forward to ItemActivity and do nothing
 * on other screens.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using Frontend.Customviews;
using Frontend.Fragments;
using Frontend.Helpers;
using System;

namespace Frontend.Activities.Delivery
{
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class BaseDelivery : BaseActivity
    {
        /// <summary>
        /// Null until InitCartBar runs; Show, Hide and Update check it, so before InitCartBar they
        /// change nothing.
        /// </summary>
        private ViewGroup _cartBar; 

        public void InitCartBar(){
            _cartBar = FindViewById<ViewGroup>(Resource.Id.cart_container);

            // With the feature inactive the bar is hidden and no tap handler is attached. _cartBar
            // stays set, so a later ShowCartBar enables a bar that remains Gone.
            if (!LpBackend.Instance.IsFeatureActive ("delivery")) {
                _cartBar.Visibility = ViewStates.Gone;
                return;
            }

            _cartBar.Visibility = ViewStates.Visible;
            FindViewById<TextView>( Resource.Id.cart_button_text ).Text = BackendLibrary.Utils.i18n.I18N.CHECKOUT.ToUpper ();

            Typeface iconTypeface = FontsLoader.LoadTypeface(this, FontsLoader.IconFontFilename);
            FindViewById<TextView>( Resource.Id.cart_icon ).SetTypeface(iconTypeface , TypefaceStyle.Normal);
            FindViewById<TextView>( Resource.Id.cart_icon ).Text = FontsLoader.IconFontSymbols.Cart;

            // On CartActivity a tap places the order; on every other delivery screen it opens the
            // cart. Each InitCartBar call attaches another handler.
            if (this is CartActivity) {
                _cartBar.Click += (object sender, EventArgs args) => {
                    LpBackend.Instance.OnClickedOrderButtonOnDeliveryCartScreen ();
                };
            } else {
                _cartBar.Click += (object sender, EventArgs args) => {
                    LpBackend.Instance.OnClickedGoToCartScreen ();
                };
            }

            // The bar starts inert; only ShowCartBar makes it clickable.
            FindViewById<TextView>( Resource.Id.cart_text ).Enabled = false;
            FindViewById<TextView>( Resource.Id.cart_icon ).Enabled = false;
            FindViewById<TextView>( Resource.Id.cart_button_text ).Enabled = false;
            _cartBar.Clickable = false;
        }

        public void ShowCartBar(){
            UpdateCartBar ();

            if (_cartBar != null) {
                _cartBar.Clickable = true;
                FindViewById<TextView>( Resource.Id.cart_text ).Enabled = true;
                FindViewById<TextView>( Resource.Id.cart_icon ).Enabled = true;
                FindViewById<TextView>( Resource.Id.cart_button_text ).Enabled = true;
            }
        }

        public void UpdateCartBar(){
            if (_cartBar != null) {
                _cartBar.FindViewById<TextView> (Resource.Id.cart_text).Text = LpBackend.Instance.DeliveryCartPanelText;
            }
        }

        public void HideCartBar(){
            UpdateCartBar ();

            if (_cartBar != null) {
                _cartBar.Clickable = false;
                FindViewById<TextView>( Resource.Id.cart_text ).Enabled = false;
                FindViewById<TextView>( Resource.Id.cart_icon ).Enabled = false;
                FindViewById<TextView>( Resource.Id.cart_button_text ).Enabled = false;
            }
        }

        protected override void OnResume ()
        {
            base.OnResume ();

            // Runs on every return to the foreground, so the cart state is checked again after
            // visiting other screens.
            LpBackend.Instance.ShowDeliveryCartIfNeeded ();
        }

        public void ShowDeliveryAddToCartControl(){
            if (this is ItemActivity) {
                (this as ItemActivity).ShowDeliveryAddToCartControl ();
            }
        }

        public void ShowDeliveryAddRemoveControl(){
            if (this is ItemActivity) {
                (this as ItemActivity).ShowDeliveryAddRemoveControl ();
            }
        }
    }
}
