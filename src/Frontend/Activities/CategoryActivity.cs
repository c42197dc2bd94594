/*
 * Lists the menu items of one delivery category, chosen by the DELIVERY_CATEGORY_ID extra, as
 * cards above the cart bar. Tapping a card opens that item's delivery screen. The category id goes
 * into the base adapter, and the card list is loaded for _elementsPackId.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder;
using Frontend.Activities.Delivery;
using Frontend.Activities.Main;

namespace Frontend.Activities
{
    /// <summary>
    /// The items of a menu category (extra DELIVERY_CATEGORY_ID); a tap opens the item.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class CategoryActivity : BaseDelivery
    {
        private CategoryCardsAdapter _cardsAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.category_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _showPointsAction = false;

            // If the extra is missing, this gives -1, which is still passed to FindCategoryById
            // and to the adapter.
            var categoryId = Intent.GetIntExtra("DELIVERY_CATEGORY_ID", -1);
            SupportActionBar.Title = MenuCategory.FindCategoryById(categoryId).HeaderText;

            _cardsAdapter = new CategoryCardsAdapter(categoryId);
            ShowCardsList(Resource.Id.rvCategoryCards, _cardsAdapter);

            InitCartBar();
        }

        protected override void OnContentUpdated(Bundle bundle = null)
        {
            _cardsAdapter.Update();
            UpdateCartBar();
        }

        private class CategoryCardsAdapter : ApplicationCardsAdapter
        {
            public CategoryCardsAdapter(int categoryId) : base(categoryId)
            {
            }

            public override ApplicationScreenType GetScreenType()
            {
                return ApplicationScreenType.DeliveryCategoryScreen;
            }

            protected override IList<AdapterItem> GetAdapterItemList()
            {
                // Loads the cards for the pack id, cast back to an int category id.
                return ConvertToAdapterItems(LpBackend.Instance.GetMenuItemsCards((int)_elementsPackId));
            }

            public override void OnClick(View v)
            {
                // Only the card view reacts; clicks from other views in a row are ignored. The
                // card's tag holds the menu item's Id.
                if (v.Id == Resource.Id.cardElement)
                {
                    LpBackend.Instance.Frontend.ShowDeliveryItemScreen(LpBackend.Instance.GetMenuItem((int)v.GetTag(Resource.Id.CahcedObjectsContainerTagId)));
                }
            }
        }
    }
}
