/*
 * Shows every card of one section, chosen by the SECTION_ID extra, with the section's header as
 * the title. Its adapter differs from the main screen's only in its screen type and in loading the
 * section's full card list, so taps behave as they do on the main screen.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content.PM;
using Android.OS;
using BackendLibrary;
using Frontend.Activities.Main;

namespace Frontend.Activities
{
    /// <summary>
    /// A section in full (extra SECTION_ID): all its cards, tapped as on the main screen.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class FullSectionActivity : BaseActivity
    {
        private FullSectionCardsAdapter _cardsAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.full_section_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // If the extra is missing, this gives -1, which is passed to GetSection unchanged.
            var sectionId = Intent.GetIntExtra("SECTION_ID", -1);
            SupportActionBar.Title = LpBackend.Instance.GetSection(sectionId).HeaderText;

            _cardsAdapter = new FullSectionCardsAdapter(sectionId);
            ShowCardsList(Resource.Id.rvFullSectionCards, _cardsAdapter);
        }

        protected override void OnContentUpdated(Bundle bundle = null)
        {
            // Rebuilds the options menu as well as the cards, so the action bar items follow the
            // new content.
            InvalidateOptionsMenu();
            _cardsAdapter.Update();
        }

        private class FullSectionCardsAdapter : ApplicationCardsAdapter
        {
            public FullSectionCardsAdapter(int sectionId) : base(sectionId)
            {
            }

            public override ApplicationScreenType GetScreenType()
            {
                return ApplicationScreenType.FullSectionScreen;
            }

            protected override IList<AdapterItem> GetAdapterItemList()
            {
                return ConvertToAdapterItems(LpBackend.Instance.GetFullSectionScreenCards((int)_elementsPackId));
            }
        }
    }
}
