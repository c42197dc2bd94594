/*
 * Shows the delivery menu's categories as cards under the menu header, reusing the category screen
 * layout, with the cart bar below. Tapping a category opens it through the backend. The adapter
 * draws MenuCategory elements itself and hands any other element to the base class. Its section
 * header shows the menu header without the action button.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.UserInterface;
using Frontend.Activities.Delivery;
using Frontend.Activities.Main;

namespace Frontend.Activities
{
    /// <summary>
    /// The menu: its categories; a tap opens the category.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class MenuActivity : BaseDelivery
    {
        private MenuCategoriesAdapter _categoriesAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.category_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = LpBackend.Instance.Menu.Header;
            _showPointsAction = false;

            _categoriesAdapter = new MenuCategoriesAdapter();
            ShowCardsList(Resource.Id.rvCategoryCards, _categoriesAdapter);

            InitCartBar();
            // Tells the backend the menu screen was reached, after the list and the cart bar are
            // set up.
            LpBackend.Instance.OnNavigatedToDeliveryMenuScreen();
        }

        protected override void OnContentUpdated(Bundle bundle = null)
        {
            _categoriesAdapter.Update();
            UpdateCartBar();
        }

        private class MenuCategoriesAdapter : ApplicationCardsAdapter
        {
            public override ApplicationScreenType GetScreenType()
            {
                return ApplicationScreenType.DeliveryMainMenuScreen;
            }

            protected override IList<AdapterItem> GetAdapterItemList()
            {
                return ConvertToAdapterItems(LpBackend.Instance.GetMenuCategoriesCards());
            }

            protected override void ProceedWithItem(AdapterViewHolder viewHolder, int itemType, IMainScreenElement element)
            {
                // Elements that aren't a MenuCategory keep the base rendering.
                var category = element as MenuCategory;
                if (category == null)
                {
                    base.ProceedWithItem(viewHolder, itemType, element);
                    return;
                }
                // Passes category.Id as the card's id; OnClick treats the tag it reads as a
                // category Id.
                ProceedWithCardElement(viewHolder, category.HeaderText, category.HeaderImage, category.Id);
            }

            /// <summary>
            /// The menu's own header.
            /// </summary>
            public override void ProceedWithSectionHeaderElement(AdapterViewHolder viewHolder, IMainScreenElement element)
            {
                // The element must be the Menu; any other type throws InvalidCastException. The
                // section action button is hidden.
                viewHolder.FindViewById<TextView>(Resource.Id.tvSectionHeader).Text = ((Menu)element).Header;
                viewHolder.FindViewById<Button>(Resource.Id.btnSectionAction).Visibility = ViewStates.Gone;
            }

            /// <summary>
            /// Unlike CategoryActivity, every click counts, with no check on the view id, so the
            /// tag must hold a category Id.
            /// </summary>
            public override void OnClick(View v)
            {
                LpBackend.Instance.ShowDeliveryCategory(MenuCategory.FindCategoryById((int)v.GetTag(Resource.Id.CahcedObjectsContainerTagId)));
            }
        }
    }
}
