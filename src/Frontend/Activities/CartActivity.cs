/*
 * Shows the delivery cart as a list of the menu items whose order count is above zero, each with
 * plus and minus buttons. The cart is not a separate list: the adapter filters the backend menu by
 * OrderCount. The buttons write new counts back through ApplyItemCountToCart, after which the list
 * and the cart bar are redrawn.
 */
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Activities.Delivery;
using Frontend.Activities.Delivery.Helper;

namespace Frontend.Activities
{
    /// <summary>
    /// The delivery cart: the ordered items with their counts; the cart bar places the order.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class CartActivity : BaseDelivery
    {
        private CartItemsAdapter _cartItemsAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.cart_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = I18N.CHECKOUT;
            _showPointsAction = false;

            _cartItemsAdapter = new CartItemsAdapter(this);
            FindViewById<ListView>(Resource.Id.lvCartItems).Adapter = _cartItemsAdapter;

            InitCartBar();
        }

        /// <summary>
        /// Redraws both the list and the cart bar, since items and their counts may have changed.
        /// </summary>
        protected override void OnContentUpdated(Bundle bundle = null)
        {
            _cartItemsAdapter.NotifyDataSetChanged();
            UpdateCartBar();
        }

        private class CartItemsAdapter : BaseDeliveryAdapter<MenuCard>, View.IOnClickListener
        {
            /// <summary>
            /// The base class takes the view ids each row needs. ProceedWithElement reads those
            /// views back by the same ids, so any new row view must be added to this list too.
            /// </summary>
            public CartItemsAdapter(CartActivity cartActivity)
                : base(cartActivity, new List<int> { Resource.Id.tvCartItemName, Resource.Id.tvCartItemPrice, Resource.Id.tvCartItemCount,
                    Resource.Id.tvCartItemPlus, Resource.Id.tvCartItemMinus }, Resource.Layout.cart_item_row)
            {
            }

            /// <summary>
            /// Rebuilds Elements from the whole menu in menu order, keeping only items with
            /// OrderCount above zero; the id argument is not used. An item whose count drops to 0
            /// disappears on the next rebuild.
            /// </summary>
            public override void GetLatestDataFromBackend(int id)
            {
                Elements = LpBackend.Instance.Menu.MenuItems.Where(menuItem => menuItem.OrderCount > 0).ToList();
            }

            public override long GetItemId(int position)
            {
                // Row ids are the menu items' own Ids, not their positions.
                return Elements[position].Id;
            }

            public override void ProceedWithElement(MenuCard element, NewDeliveryViewHolder viewHolder, int position)
            {
                ((TextView)viewHolder.Views[Resource.Id.tvCartItemName]).Text = element.PreviewText;
                ((TextView)viewHolder.Views[Resource.Id.tvCartItemPrice]).Text = element.PriceWithCurrency;
                ((TextView)viewHolder.Views[Resource.Id.tvCartItemCount]).Text = element.OrderCount.ToString();
                // Both buttons carry the item's Id as a tag and share this adapter as their
                // listener. The tag is set again on every bind because rows may be reused for
                // other items.
                foreach (var button in new[] { viewHolder.Views[Resource.Id.tvCartItemPlus], viewHolder.Views[Resource.Id.tvCartItemMinus] })
                {
                    button.SetTag(Resource.Id.CahcedObjectsContainerTagId, element.Id);
                    button.SetOnClickListener(this);
                }
            }

            /// <summary>
            /// Plus or minus one, up to 99 as on the item screen; an item down to 0 leaves the cart.
            /// </summary>
            public void OnClick(View v)
            {
                var menuItem = LpBackend.Instance.GetMenuItem((int)v.GetTag(Resource.Id.CahcedObjectsContainerTagId));
                // Plus adds one, and any other tagged view, the minus button, subtracts one. For
                // example, 99 plus gives 100, which is stopped below; 1 minus gives 0, which is
                // applied and drops the item.
                var count = menuItem.OrderCount + (v.Id == Resource.Id.tvCartItemPlus ? 1 : -1);
                if (count > 99)
                {
                    return;
                }
                // The backend is updated first so the redraw reads the new count.
                LpBackend.Instance.ApplyItemCountToCart(menuItem.Id, count);
                NotifyDataSetChanged();
                ((CartActivity)Context).UpdateCartBar();
            }
        }
    }
}
