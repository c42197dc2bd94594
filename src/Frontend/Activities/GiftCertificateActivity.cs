/*
 * Hosts a three-page gift certificate purchase flow in a ViewPager whose pages are the PageType
 * values in order: pick an image, pick an item, then fill in a form. The chosen image, item and
 * email live on the activity rather than in the pages, because a FragmentStatePagerAdapter may
 * destroy and recreate page fragments. Back and the toolbar Up button both step one page left
 * before leaving. Because the activity is single-top, a new launch intent reuses the running
 * instance, and OnNewIntent picks the page and the email.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Support.V4.App;
using Android.Support.V7.App;
using Android.Support.V7.Widget;
using Android.Views;
using BackendLibrary.Backend.ModelFolder.GiftCertificates;
using BackendLibrary.Utils.i18n;
using Frontend.Fragments;
using System;
using Toolbar = Android.Support.V7.Widget.Toolbar;
using AlertDialogBuilder = Android.Support.V7.App.AlertDialog.Builder;
using Color = Android.Graphics.Color;
using Fragment = Android.Support.V4.App.Fragment;
using FragmentManager = Android.Support.V4.App.FragmentManager;
using Icon = Frontend.Helpers.FontsLoader.IconFontSymbols;
using Object = Java.Lang.Object;
using Exception = System.Exception;

namespace Frontend.Activities
{
    [Activity(Theme = "@style/SyveTorTheme",
        LaunchMode = LaunchMode.SingleTop,
        ScreenOrientation = ScreenOrientation.Portrait,
        WindowSoftInputMode = SoftInput.AdjustPan)]
    public class GiftCertificateActivity : BaseActivity
    {
        /// <summary>
        /// Each value is also a pager position, so the declared order is the page order and Count
        /// follows the number of members; a new member adds a page that GetItem must also map.
        /// </summary>
        public enum PageType
        {
            ImagesScreen = 0,
            ItemScreen = 1,
            FormScreen = 2,
        }

        private GiftCertificateImage _selectedCertificateImage;
        private GiftCertificateItem _selectedCertificateGift;
        private string _selectedEmail;
        private Android.Support.V4.View.ViewPager _viewPager;
        private CertificatePurchasePagerAdapter _certificatePurchasePagerAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.gift_certificate_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.Title = BackendLibrary.Utils.i18n.I18N.PRESENT_TO_FRIEND;
            _showPointsAction = false;

            _certificatePurchasePagerAdapter = new CertificatePurchasePagerAdapter(SupportFragmentManager);
            _viewPager = FindViewById<Android.Support.V4.View.ViewPager>(Resource.Id.pager);
            _viewPager.Adapter = _certificatePurchasePagerAdapter;

            var background = Resources.GetDrawable(Resource.Drawable.background_gift_certificate) as BitmapDrawable;

            // A bitmap taller than 2 pixels (say 3) puts empty_background on the content frame; a
            // drawable that is not a bitmap, or one only 1 or 2 pixels tall, gets the primary
            // color instead.
            if (background != null && background.Bitmap.Height > 2)
            {
                FindViewById<ViewGroup>(Resource.Id.content_frame).SetBackgroundResource(Resource.Drawable.empty_background);
            }
            else
            {
                FindViewById<ViewGroup>(Resource.Id.content_frame).SetBackgroundResource(Resource.Color.colorPrimary);
            }
        }

        protected override void OnNewIntent(Intent intent)
        {
            base.OnNewIntent(intent);
            // A missing SCREEN_TYPE yields -1, which the ViewPager clamps to the first page when
            // it is assigned below; values past the last page clamp to the form screen.
            int screenType = intent.GetIntExtra("SCREEN_TYPE", -1);


            // The email is replaced only when the params bundle carries EMAIL; otherwise the
            // previously selected email stays.
            if (intent.HasExtra("GIFT_CERTIFICATE_PARAMS") && intent.GetBundleExtra("GIFT_CERTIFICATE_PARAMS").ContainsKey("EMAIL"))
            {
                _selectedEmail = intent.GetBundleExtra("GIFT_CERTIFICATE_PARAMS").GetString("EMAIL");
            }

            _viewPager.CurrentItem = screenType;
        }

        public override void OnBackPressed()
        {
            if (!NavigateViewPagerBack())
            {
                base.OnBackPressed();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            int id = item.ItemId;
            if (id == Android.Resource.Id.Home)
            {
                // Unlike OnBackPressed, Up finishes the activity directly from the first page, and
                // this branch reports the item as handled.
                if (!NavigateViewPagerBack())
                {
                    Finish();
                }
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }

        protected override void OnContentUpdated(Bundle bundle)
        {
            // Updates reach only the images page, and only while it is the current page and its
            // fragment is still alive; the weak reference lets a destroyed fragment be collected
            // instead of being held by the activity.
            if (_viewPager.CurrentItem == (int)PageType.ImagesScreen)
            {
                if (_fragmentReference != null)
                {
                    GiftCertificateImagesFragment fragment;
                    _fragmentReference.TryGetTarget(out fragment);
                    if (fragment != null)
                    {
                        fragment.OnContentUpdated();
                    }
                }
            }
        }

        public GiftCertificateImage SelectedCertificateImage
        {
            get { return _selectedCertificateImage; }
            set { _selectedCertificateImage = value; }
        }

        public GiftCertificateItem SelectedCertificateGift
        {
            get { return _selectedCertificateGift; }
            set { _selectedCertificateGift = value; }
        }

        public string SelectedEmail
        {
            get { return _selectedEmail; }
            set { _selectedEmail = value; }
        }

        private bool NavigateViewPagerBack()
        {
            // Steps one position left, for example from FormScreen (2) to ItemScreen (1); on the
            // first page it returns false so the caller falls back to its own exit.
            if (_viewPager.CurrentItem != (int)PageType.ImagesScreen)
            {
                _viewPager.CurrentItem = _viewPager.CurrentItem - 1;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Set from outside through FragmentReference; while it is null, OnContentUpdated does
        /// nothing.
        /// </summary>
        private WeakReference<GiftCertificateImagesFragment> _fragmentReference;

        public WeakReference<GiftCertificateImagesFragment> FragmentReference
        {
            get
            {
                return _fragmentReference;
            }
            set { _fragmentReference = value; }
        }

        class CertificatePurchasePagerAdapter : FragmentStatePagerAdapter
        {
            public CertificatePurchasePagerAdapter(FragmentManager fm)
                        : base(fm)
            {
            }

            public override int Count
            {
                get { return Enum.GetValues(typeof(PageType)).Length; }
            }

            /// <summary>
            /// A fresh fragment is built on every call; a position outside the enum falls back to
            /// the images page.
            /// </summary>
            public override Fragment GetItem(int position)
            {
                switch ((PageType)position)
                {
                    case PageType.ImagesScreen:
                        return new GiftCertificateImagesFragment();
                    case PageType.ItemScreen:
                        return new GiftCertificateItemFragment();
                    case PageType.FormScreen:
                        return new GiftCertificateFormFragment();
                }
                return new GiftCertificateImagesFragment();
            }
        }
    }

}
