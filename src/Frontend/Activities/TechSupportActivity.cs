/*
 * Shows the tech-support screen: a button that asks the backend to call support and a headphones
 * icon in the icon font. It also lists the user's public id, the build version and the last sync
 * timestamp, each under a localized title. MainScreenActivity is declared as parent both in the
 * Activity attribute and in support-library metadata, and this class handles no Up press itself.
 */
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Widget;

using BackendLibrary;
using BackendLibrary.Utils.i18n;

using Frontend.Customviews;
using Frontend.Helpers;

namespace Frontend.Activities
{
    /// <summary>
    /// Represents "Tech support" screen.
    /// </summary>
    [Activity (Theme = "@style/SyveTorTheme", LaunchMode = Android.Content.PM.LaunchMode.SingleTop, ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait, ParentActivity = typeof(MainScreenActivity))]
    [MetaData ("android.support.PARENT_ACTIVITY",
        Value = "frontend.activities.MainScreenActivity")]
    public class TechSupportActivity: BaseActivity
    {
        private TextView _profileIdentifierTitleTextView;
        private TextView _profileIdentifierTextTextView;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            this.SetContentView (Resource.Layout.tech_support_layout);
            SupportActionBar.Title = I18N.NAVIGATION_TECHSUPPORT;
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);
            NavigationButtons = this.FindViewById<NavigationButtonsView> (Resource.Id.navigation_buttons);
            // Each tap asks the backend to start the tech-support call.
            NavigationButtons.SetOneLongAccentButton (I18N.CALL_TO_TECHSUPPORT, (sender, args) => {
                LpBackend.Instance.MakeCallToTechsupport();
            });

            var phoneIcon = FindViewById<TextView> (Resource.Id.icon);
            // The typeface is loaded through the icon view's own context rather than the activity.
            Typeface iconTypeface = FontsLoader.LoadTypeface(phoneIcon.Context, FontsLoader.IconFontFilename);
            phoneIcon.SetTypeface(iconTypeface, TypefaceStyle.Normal);
            phoneIcon.Text = FontsLoader.IconFontSymbols.Headphones;


            FindViewById<TextView> (Resource.Id.identity_title_text_view).Text = I18N.INFO_SCREEN_YOUR_ID;
            // PublicId and BuildVersion are converted with ToString, so their format is that
            // type's default.
            FindViewById<TextView> (Resource.Id.identity_text_text_view).Text = LpBackend.Instance.PublicId.ToString();
            FindViewById<TextView> (Resource.Id.version_title_text_view).Text = I18N.INFO_SCREEN_VERSION;
            FindViewById<TextView> (Resource.Id.version_text_text_view).Text = LpBackend.Instance.PlatformConfiguration.BuildVersion.ToString();

            FindViewById<TextView>(Resource.Id.date_title_text_view).Text = I18N.TECHSUPPORT_LAST_TIMESTAMP;
            // LastSyncTimestamp is shown as the backend provides it, without formatting.
            FindViewById<TextView>(Resource.Id.date_text_text_view).Text = LpBackend.Instance.LastSyncTimestamp;
        }
    }
}
