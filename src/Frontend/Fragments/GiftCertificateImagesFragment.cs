/*
 * Lists the gift certificate designs from the backend model as rows, each with its preview text
 * and, once loaded, its image. At creation the fragment gives the activity a weak reference to
 * itself, through which OnContentUpdated can be called to rebuild the list. A tap stores the
 * design on the activity for the later pages and reports it to the backend.
 */
using System;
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
    /// The gift certificate designs to choose from (the first page of GiftCertificateActivity).
    /// </summary>
    public class GiftCertificateImagesFragment : Fragment
    {
        private LinearLayout _imagesList;

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            ((GiftCertificateActivity)Activity).FragmentReference = new WeakReference<GiftCertificateImagesFragment>(this);
            var view = inflater.Inflate(Resource.Layout.gift_certificate_list_fragment, container, false);
            _imagesList = view.FindViewById<LinearLayout>(Resource.Id.llGiftCertificateList);
            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            OnContentUpdated();
        }

        public void OnContentUpdated()
        {
            var activity = (GiftCertificateActivity)Activity;
            // Rebuilding from scratch keeps one row per design, however often this runs on resume
            // or on a content update.
            _imagesList.RemoveAllViews();
            foreach (var image in LpBackend.Instance.Model.GiftCertificateImages)
            {
                var row = LayoutInflater.From(activity).Inflate(Resource.Layout.cardelement, _imagesList, false);
                row.FindViewById<TextView>(Resource.Id.tvCardText).Text = image.PreviewText;
                // An image not loaded yet is skipped, leaving the row's default image; a later
                // OnContentUpdated loads it if it is ready by then.
                if (image.PreviewImage.IsLoaded())
                {
                    activity.LoadLPImage(row.FindViewById<ImageView>(Resource.Id.ivCardImage), image.PreviewImage, Consts.ImageTypesToLoad.ImageView);
                }
                row.Click += (sender, args) =>
                {
                    // Set before the backend call, so the item page finds the design when it
                    // resumes.
                    activity.SelectedCertificateImage = image;
                    LpBackend.Instance.OnClickedGiftCertificateImage(image);
                };
                _imagesList.AddView(row);
            }
        }
    }
}
