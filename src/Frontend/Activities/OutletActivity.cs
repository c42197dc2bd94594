/*
 * Shows one outlet from the intent extras. The name becomes the title, and the address, metro
 * stations and opening hours fill the card layout's three text views. A single button passes a geo
 * URI, built from the outlet's coordinates and name, to the backend's OpenUrl.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// An outlet (extras OUTLET_*): its address, metro stations and opening hours; the button shows the way in the phone's maps app.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class OutletActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.card_screen_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            var name = Intent.GetStringExtra("OUTLET_NAME");
            SupportActionBar.Title = name;

            ShowText(Resource.Id.tvCardScreenDescription, Intent.GetStringExtra("OUTLET_ADDRESS"));
            ShowText(Resource.Id.tvCardScreenDetails, Intent.GetStringExtra("OUTLET_METRO_STATIONS"));
            ShowText(Resource.Id.tvCardScreenNote, Intent.GetStringExtra("OUTLET_OPENING_HOURS"));
            // Invariant formatting keeps the decimal point a dot, so the comma only separates the
            // two numbers: latitude 1.5 and longitude 2.25 give "1.5,2.25", where a decimal-comma
            // culture would give "1,5,2,25". A missing extra reads as 0.
            var at = FormattableString.Invariant($"{Intent.GetDoubleExtra("OUTLET_LATITUDE", 0)},{Intent.GetDoubleExtra("OUTLET_LONGITUDE", 0)}");
            // The URI centres on the point and, through q, puts a pin there labelled with the
            // escaped name, e.g. geo:1.5,2.25?q=1.5,2.25(Cafe%20One).
            NavigationButtons.SetOneLongAccentButton(I18N.GO,
                (sender, args) => LpBackend.Instance.Frontend.OpenUrl("geo:" + at + "?q=" + at + "(" + Uri.EscapeDataString(name) + ")", true));
        }
    }
}
