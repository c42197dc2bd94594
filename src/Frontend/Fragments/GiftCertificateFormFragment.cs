/*
 * Shows the chosen design and price and takes the e-mail, reading the choices from the selected
 * properties that the earlier pages set on GiftCertificateActivity. The summary is filled in
 * OnResume, not OnCreateView, so coming back after a new choice shows the new one. Pay passes the
 * e-mail and both selections to the backend.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;

namespace Frontend.Fragments
{
    /// <summary>
    /// The chosen certificate and the e-mail to send it to (the last page of GiftCertificateActivity).
    /// </summary>
    public class GiftCertificateFormFragment : Fragment
    {
        private TextView _summary;
        private EditText _email;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.gift_certificate_form_fragment, container, false);
            _summary = view.FindViewById<TextView>(Resource.Id.tvGiftCertificateSummary);
            _email = view.FindViewById<EditText>(Resource.Id.etGiftCertificateEmail);
            var buyButton = view.FindViewById<Button>(Resource.Id.btnGiftCertificateBuy);
            buyButton.Text = I18N.PAY;
            buyButton.Click += (sender, args) =>
            {
                // Read on tap, so the activity's current selections go to the backend.
                var activity = (GiftCertificateActivity)Activity;
                LpBackend.Instance.OnClickedBuyButtonOnGiftCertificateFormScreen(_email.Text, activity.SelectedCertificateImage,
                    activity.SelectedCertificateGift);
            };
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            var activity = (GiftCertificateActivity)Activity;
            // With no price chosen, the summary keeps its earlier text and the e-mail stays as is.
            // On the item page a price can only be picked once a design is set.
            if (activity.SelectedCertificateGift == null)
            {
                return;
            }
            // A design previewed as "Birthday" at price 500 shows "Birthday " followed by 500 in
            // the backend's currency format.
            _summary.Text = activity.SelectedCertificateImage.PreviewText + " " +
                            LpBackend.Instance.CurrencyFormat(activity.SelectedCertificateGift.Price.ToString());
            // Only an empty field is prefilled, so an e-mail the client typed survives the page
            // being resumed.
            if (string.IsNullOrEmpty(_email.Text))
            {
                _email.Text = activity.SelectedEmail;
            }
        }
    }
}
