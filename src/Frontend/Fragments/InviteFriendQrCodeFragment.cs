/*
 * Shows an invitation from the bundle given to NewInstance. The QR image bytes under QR_CODE are
 * loaded through the hosting BaseActivity, and the link text comes from QR_CODE_STRING. The
 * client's promo code comes from the backend.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using Frontend.Activities;
using Frontend.Helpers;

namespace Frontend.Fragments
{
    /// <summary>
    /// The QR code of the invite-friend link (extras QR_CODE: the image, QR_CODE_STRING: the link) and the client's invitation code.
    /// </summary>
    public class InviteFriendQrCodeFragment : Fragment
    {
        /// <summary>
        /// Fragment arguments are kept when the system recreates the fragment, which it does
        /// without this factory, so the extras stay available to OnCreateView.
        /// </summary>
        public static InviteFriendQrCodeFragment NewInstance(Bundle arguments)
        {
            return new InviteFriendQrCodeFragment { Arguments = arguments };
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.invite_friend_qr_code_fragment, container, false);
            ((BaseActivity)Activity).LoadImage(view.FindViewById<ImageView>(Resource.Id.ivInviteFriendQrCode), Arguments.GetByteArray("QR_CODE"),
                Consts.ImageTypesToLoad.QRcode);
            view.FindViewById<TextView>(Resource.Id.tvInviteFriendLink).Text = Arguments.GetString("QR_CODE_STRING");
            view.FindViewById<TextView>(Resource.Id.tvInviteFriendCode).Text = LpBackend.Instance.InviteFriendPromoCode;
            return view;
        }
    }
}
