/*
 * Shows one bill, looked up by the id passed in the intent. The screen has header fields, three
 * summary rows and a list of bill parts that can be opened and closed under the middle row. The
 * parts list is inflated once. Each tap on the arrow in the second row then adds that list to the
 * layout or removes it, and the row's text colour and the arrow's rotation follow that state. The
 * payment button is set up but given zero height and disabled, and the Up item closes the screen.
 */
using Android.Animation;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;
using Frontend.Activities.Main;
using Frontend.Customviews;
using Frontend.Helpers;
using Android.Views.Animations;

namespace Frontend.Activities.Billing
{
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.SensorPortrait)]
    public class BillActivity : BaseActivity
    {
        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView (Resource.Layout.activity_bill);

            _showPointsAction = false;

            SupportActionBar.Title = BackendLibrary.LpBackend.Instance.Billing.Header;
            SupportActionBar.SetDisplayHomeAsUpEnabled (true);

            // A missing ITEM_ID extra gives -1, which is passed to the backend like any other id.
            var billItem = BackendLibrary.LpBackend.Instance.GetBillById(Intent.GetIntExtra ("ITEM_ID", -1));

            // Without a bill every later line would dereference null, so the id is logged and the
            // screen closes. The return stops OnCreate before any view is filled.
            if (billItem == null)
            {
                LpLogger.LOG_E ("No bill exist for id " + Intent.GetIntExtra ("ITEM_ID", -1));
                Finish ();
                return;
            }

            FindViewById<TextView> (Resource.Id.tvBillNumber).Text = billItem.BillNumberToShow;
            FindViewById<TextView> (Resource.Id.tvBillCurrency).Text = BackendLibrary.LpBackend.Instance.CurrencyString;
            FindViewById<TextView> (Resource.Id.tvBillDate).Text = billItem.Name;
            FindViewById<TextView> (Resource.Id.tvBillCost).Text = billItem.TotalVisiblePrice;

            FindViewById<TextView> (Resource.Id.tvBillParOneLeft).Text = billItem.BalancePreviousPeriodText;
            FindViewById<TextView> (Resource.Id.tvBillParOneAmount).Text = billItem.GetFormattedBalancePreviousPeriodValue();

            var leftNow = FindViewById<TextView> (Resource.Id.tvBillParTwoLeft);
            leftNow.Text = billItem.CurrentBillText;
            var amountNow = FindViewById<TextView> (Resource.Id.tvBillParTwoAmount);
            amountNow.Text = billItem.GetFormattedCurrentBillValue ();

            FindViewById<TextView> (Resource.Id.tvBillParThreeLeft).Text = billItem.BalanceCurrentPeriodText;
            FindViewById<TextView> (Resource.Id.tvBillParThreeAmount).Text = billItem.GetFormattedBalanceCurrentPeriodValue();


            var arrow = FindViewById<TextView> (Resource.Id.tvBillParTwoArrow);
            arrow.SetTypeface (FontsLoader.LoadTypeface(this, FontsLoader.IconFontFilename), TypefaceStyle.Normal);
            arrow.Text = FontsLoader.IconFontSymbols.SubIndicator;
            arrow.SetTag (Resource.Id.TagIsOpened, false);

            // The arrow sits in a row whose parent holds the summary rows in order. That
            // grandparent is where the details block goes, directly after the arrow's row.
            var detailsContainer = (ViewGroup)arrow.Parent.Parent;
            // The container is passed only for layout parameters (attach is false). This single
            // instance is reused on every toggle.
            var details = LayoutInflater.From (this).Inflate (Resource.Layout.bill_part_details, detailsContainer, false) as ViewGroup;

            for(int i = 0; i < billItem.Detalization.Count; i++)
            {
                var billPart = billItem.Detalization [i];
                var billPartView = LayoutInflater.From (this).Inflate (Resource.Layout.bill_part_details_part, detailsContainer, false) as ViewGroup;

                // Only the last part row gets a 16 dp bottom margin, converted for the current
                // density and truncated to int, e.g. 32 px at density 2.0.
                if (i == billItem.Detalization.Count - 1)
                {
                    (billPartView.LayoutParameters as LinearLayout.LayoutParams).BottomMargin = (int)Android.Util.TypedValue.ApplyDimension (Android.Util.ComplexUnitType.Dip, 16, Resources.DisplayMetrics);
                }

                billPartView.FindViewById<TextView> (Resource.Id.tvBillParName).Text = billPart.BillPartName;
                billPartView.FindViewById<TextView> (Resource.Id.tvBillParAmount).Text = billPart.GetFormattedBillPartValue();

                details.AddView (billPartView);
            }

            arrow.Click += (sender, args) =>
            {
                // Finds the index of the arrow's row among the container's children, so the
                // details can sit directly below it.
                for (int i = 0; i < detailsContainer.ChildCount; i++)
                {
                    if (detailsContainer.GetChildAt (i) == arrow.Parent)
                    {
                        // GetChildAt returns null past the last child, so a trailing arrow row
                        // counts as closed. The next row counts as open details only when its id
                        // is llBillPartDetailsContainer.
                        if (detailsContainer.GetChildAt (i + 1) != null && detailsContainer.GetChildAt (i + 1).Id == Resource.Id.llBillPartDetailsContainer)
                        {
                            // Removing the details from their parent here is what lets the same
                            // instance be added again on the next tap.
                            detailsContainer.RemoveViewAt (i + 1);
                            leftNow.SetTextColor (Resources.GetColor (Resource.Color.dark_gray_shadow));
                            amountNow.SetTextColor (Resources.GetColor (Resource.Color.dark_gray_shadow));
                            // ObjectAnimator and the rotation property need API 11 or higher. On
                            // older devices the state still switches, but the arrow does not
                            // animate.
                            if((int)Android.OS.Build.VERSION.SdkInt > 10)
                                ObjectAnimator.OfFloat (arrow, "rotation", 0f).SetDuration(300).Start();
                        }
                        else
                        {
                            // Opening inserts the details at i + 1, turns the middle row dark_gray
                            // and rotates the arrow to 180 degrees over 300 ms.
                            detailsContainer.AddView (details, i + 1);
                            leftNow.SetTextColor (Resources.GetColor (Resource.Color.dark_gray));
							amountNow.SetTextColor (Resources.GetColor (Resource.Color.dark_gray));
							if((int)Android.OS.Build.VERSION.SdkInt > 10)
								ObjectAnimator.OfFloat (arrow, "rotation", 180f).SetDuration(300).Start();
                        }
                        break;
                    }
                }
            };




            NavigationButtons = FindViewById<NavigationButtonsView> (Resource.Id.navigationButtonsLinearLayout);
            // Zero height takes the button bar out of the layout, and with Enabled = false the
            // payment button is not offered.
            NavigationButtons.LayoutParameters.Height = 0;
            NavigationButtons.SetOneLongAccentButton (BackendLibrary.LpBackend.Instance.Billing.PaymentButtonName, delegate
            {
                // The payment action only shows the function-unavailable message.
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, I18N.SORRY_FUNCTION_UNVAILABLE, null);
            });
            NavigationButtons.Enabled = false;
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
    }
}
