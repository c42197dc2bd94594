/*
 * Lists bills as cards in a RecyclerView, using a nested ApplicationCardsAdapter subclass that
 * takes its items from the backend's billing cards. Section headers show their text with the
 * action button hidden. Each bill card keeps its id in a view tag, so a tap can be reported to the
 * backend by id. The adapter is refreshed in OnStart, so the list reloads each time the screen
 * becomes visible.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Support.V7.Widget;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.UserInterface;
using Frontend.Activities.Main;
using Frontend.Helpers;
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Billing;

namespace Frontend.Activities.Billing
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class BillsListActivity : BaseActivity
    {
        private Android.Support.V7.Widget.RecyclerView _billsList;
        private BillsListAdapter _billsListAdapter;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.activity_billings_list);

            _showPointsAction = false;

            SupportActionBar.Title = BackendLibrary.LpBackend.Instance.Billing.Header;
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);

            _billsList = FindViewById<Android.Support.V7.Widget.RecyclerView> (Resource.Id.llCategoriesList);

            _billsListAdapter = new BillsListAdapter();
            // This is set before SetAdapter because a RecyclerView adapter rejects a change to
            // stable ids once an observer is registered, and attaching it registers one.
            _billsListAdapter.HasStableIds = true;

            _billsList.HasFixedSize = true;
            var billsListLayoutManager = new LinearLayoutManager (this);
            _billsList.SetLayoutManager (billsListLayoutManager);

            _billsList.AddItemDecoration (new ApplicationCardsItemDecorator(this));
            _billsList.SetAdapter (_billsListAdapter);
        }

        protected override void OnStart ()
        {
            base.OnStart ();
            // OnStart runs on first display and on every return to this screen, so the list
            // reflects backend changes made while another screen was in front.
            _billsListAdapter.Update ();
        }

        public override bool OnOptionsItemSelected (IMenuItem item)
        {
            switch(item.ItemId)
            {
                case Android.Resource.Id.Home:
                    Finish ();
                    return true;
            }

            return base.OnOptionsItemSelected (item);
        }

        public class BillsListAdapter : ApplicationCardsAdapter
        {
            public BillsListAdapter(object elementsPackId = null) : base(elementsPackId)
            {
            }

            public override ApplicationScreenType GetScreenType()
            {
                return ApplicationScreenType.BillingsListScreen;
            }

            public override void ProceedWithSectionHeaderElement(UniversalRecyclerAdapter<IMainScreenElement>.AdapterViewHolder viewHolder, IMainScreenElement element)
            {
                var section = element as AbstractSection;

                viewHolder.FindViewById<TextView> (Resource.Id.tvSectionHeader).Text = section.HeaderText;
                // The action button is hidden for every section on this screen.
                viewHolder.FindViewById<Button> (Resource.Id.btnSectionAction).Visibility = ViewStates.Gone;
            }

            public override void ProceedWithCardTextElement(UniversalRecyclerAdapter<IMainScreenElement>.AdapterViewHolder viewHolder, IMainScreenElement element)
            {
                // Every card text element here must be a Bill; the as-cast gives null for anything
                // else, and the next lines would then throw.
                var billItem = element as BackendLibrary.Backend.ModelFolder.Billing.Bill;

                // The adapter itself listens for clicks on every card, so the tag set below is how
                // OnClick tells the cards apart.
                viewHolder.FindViewById<View> (Resource.Id.billingsListItem).SetOnClickListener (this);
                viewHolder.FindViewById<View> (Resource.Id.billingsListItem).SetTag (Resource.Id.CahcedObjectsContainerTagId, billItem.Id);

                viewHolder.FindViewById<TextView> (Resource.Id.tvBillNumber).Text = billItem.BillNumberToShow;
                viewHolder.FindViewById<TextView> (Resource.Id.tvBillDate).Text = billItem.Name;
            }

            protected override IList<UniversalRecyclerAdapter<IMainScreenElement>.AdapterItem> GetAdapterItemList()
            {
                // Items come from the backend's billing cards list, and the base class converts
                // them into adapter items.
                return ConvertToAdapterItems(BackendLibrary.LpBackend.Instance.GetBillingsListCards ());
            }

            public override void OnClick(View v)
            {
                if (v.Id == Resource.Id.billingsListItem)
                {
                    // The tag holds a boxed int; ToString then Convert.ToInt32 recovers the bill
                    // id, e.g. tag 42 becomes "42" and then 42, which goes to the backend. Other
                    // clicks are ignored.
                    BackendLibrary.LpBackend.Instance.OnClickedBillOnBillingsListScreen (System.Convert.ToInt32 (v.GetTag (Resource.Id.CahcedObjectsContainerTagId).ToString ()));
                    return;
                }
            }
        }
    }
}
