/*
 * Lists every gift certificate price from the backend model under the header of the design chosen
 * on the first page, read from the activity on each resume. A tap stores the price on the
 * activity, where the form page reads it. It also reports the price and the design to the backend.
 */
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using BackendLibrary;
using Frontend.Activities;

namespace Frontend.Fragments
{
    /// <summary>
    /// The prices to choose from for the chosen design (the second page of GiftCertificateActivity).
    /// </summary>
    public class GiftCertificateItemFragment : Fragment
    {
        private TextView _header;
        private LinearLayout _itemsList;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var view = inflater.Inflate(Resource.Layout.gift_certificate_list_fragment, container, false);
            _header = view.FindViewById<TextView>(Resource.Id.tvGiftCertificateHeader);
            _itemsList = view.FindViewById<LinearLayout>(Resource.Id.llGiftCertificateList);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            var activity = (GiftCertificateActivity)Activity;
            var image = activity.SelectedCertificateImage;
            // Cleared before the null check, so with no design chosen the page shows no prices
            // rather than stale rows.
            _itemsList.RemoveAllViews();
            if (image == null)
            {
                return;
            }
            _header.Text = image.PreviewText;
            // Every design lists the same items; the design only sets the header and what a tap
            // sends.
            foreach (var item in LpBackend.Instance.Model.GiftCertificateItems)
            {
                var row = LayoutInflater.From(activity).Inflate(Resource.Layout.cardelement, _itemsList, false);
                row.FindViewById<TextView>(Resource.Id.tvCardText).Text = LpBackend.Instance.CurrencyFormat(item.Price.ToString());
                row.Click += (sender, args) =>
                {
                    // image was captured on this resume, so a tap reports the design shown above
                    // the list.
                    activity.SelectedCertificateGift = item;
                    LpBackend.Instance.OnClickedGiftCertificateItem(item, image);
                };
                _itemsList.AddView(row);
            }
        }
    }
}
