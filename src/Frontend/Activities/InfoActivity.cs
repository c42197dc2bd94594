/*
 * Fills the partner info screen once, in OnCreate, from LpBackend. It sets the title, an optional
 * image, a tappable phone and site, and one inflated text row per contact. It then adds the
 * client's public id and the build version, each with its I18N label.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Frontend.Helpers;

namespace Frontend.Activities
{
    /// <summary>
    /// The partner: its image, phone, site and contacts; the application's version and the client's id.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class InfoActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.info_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            var backend = LpBackend.Instance;
            SupportActionBar.Title = backend.ApplicationName;

            // When the partner has no image, the image view keeps whatever the layout gives it.
            if (backend.PartnerImage != null)
            {
                LoadLPImage(FindViewById<ImageView>(Resource.Id.ivInfoImage), backend.PartnerImage, Consts.ImageTypesToLoad.ImageView);
            }
            var phone = FindViewById<TextView>(Resource.Id.tvInfoPhone);
            phone.Text = backend.PartnerPhone.PhoneToShow;
            // The handlers read PartnerPhone and PartnerSite at tap time, while the shown texts
            // are fixed when the screen is created.
            phone.Click += (sender, args) => backend.Frontend.MakeCall(backend.PartnerPhone.PhoneToCall);
            var site = FindViewById<TextView>(Resource.Id.tvInfoSite);
            site.Text = backend.PartnerSite.TextToShow;
            site.Click += (sender, args) => backend.OpenUrl(backend.PartnerSite.Url, false);
            var contacts = FindViewById<ViewGroup>(Resource.Id.llInfoContacts);
            foreach (var contact in backend.PartnerContacts)
            {
                // Inflating with the container but attachToRoot false gives the row the
                // container's layout params. AddView then attaches the rows in PartnerContacts
                // order.
                var text = (TextView)LayoutInflater.From(this).Inflate(Resource.Layout.textelement, contacts, false);
                text.Text = contact.TextToShow;
                contacts.AddView(text);
            }

            FindViewById<TextView>(Resource.Id.identity_title_text_view).Text = I18N.INFO_SCREEN_YOUR_ID;
            FindViewById<TextView>(Resource.Id.identity_text_text_view).Text = backend.PublicId.ToString();
            FindViewById<TextView>(Resource.Id.version_title_text_view).Text = I18N.INFO_SCREEN_VERSION;
            FindViewById<TextView>(Resource.Id.version_text_text_view).Text = backend.PlatformConfiguration.BuildVersion.ToString();
        }
    }
}
