/*
 * Shows an invite-friend QR code screen. It hosts an InviteFriendQrCodeFragment built from this
 * activity's intent extras in the qr_code_fragment container, and its Done button finishes the
 * activity.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;

using Android.Support.V4.App;

using Frontend.Fragments;

using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// Represents "show qr code" activity.
    /// </summary>
    [Activity (Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class ShowQrCodeActivity : BaseActivity
    {
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            
            SetContentView (Resource.Layout.show_qr_code_activity_screen_layout);

            var qrCodeFragment = InviteFriendQrCodeFragment.NewInstance (Intent.Extras);
            var ft = SupportFragmentManager.BeginTransaction ();
            ft.Add (Resource.Id.qr_code_fragment, qrCodeFragment);
            // CommitAllowingStateLoss commits even after the activity state is saved, accepting
            // that the change may be lost on restore.
            ft.CommitAllowingStateLoss ();

            NavigationButtons.SetOneLongAccentButton (I18N.DONE, (sender, args) => {

                Finish ();

            });

        }
    }
}
