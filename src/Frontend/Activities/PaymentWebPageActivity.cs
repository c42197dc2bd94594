/*
 * Shows the HTML from the HTML extra in a WebView and passes every link navigation to LpBackend,
 * together with the NEED_TO_REMEMBER_CARD flag read once in OnCreate. The WebViewClient's return
 * value decides whether the WebView loads the address itself, so the backend can stop the page at
 * the payment's return address.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Webkit;
using BackendLibrary;

namespace Frontend.Activities
{
    /// <summary>
    /// The bank's page of a card payment (extra HTML), 3-D Secure: the backend watches where it goes and takes over at the
    /// payment's return address.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class PaymentWebPageActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.payment_web_page_layout);
            _showPointsAction = false;

            var page = FindViewById<WebView>(Resource.Id.wvPaymentPage);
            page.Settings.JavaScriptEnabled = true;
            // The client is set before the page loads, so navigations from the first page already
            // go through the backend.
            page.SetWebViewClient(new PaymentWebViewClient(Intent.GetBooleanExtra("NEED_TO_REMEMBER_CARD", false)));
            page.LoadDataWithBaseURL(null, Intent.GetStringExtra("HTML"), "text/html", "utf-8", null);
        }

        private class PaymentWebViewClient : WebViewClient
        {
            private readonly bool _needToRememberCard;

            public PaymentWebViewClient(bool needToRememberCard)
            {
                _needToRememberCard = needToRememberCard;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // True stops the WebView from loading url; false lets it load as usual.
                return LpBackend.Instance.OnNavigationEventAtPaymentProcessingWebPage(url, _needToRememberCard);
            }
        }
    }
}
