/*
 * Shows the welcome images in order in one ImageView. The Next button steps _slide through Slides.
 * Once past the last image, it hands navigation over as the loading screen would.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Widget;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Utils.i18n;

namespace Frontend.Activities
{
    /// <summary>
    /// The welcome slides of the first launch; after the last one the application goes on as from the loading screen.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", ScreenOrientation = ScreenOrientation.Portrait)]
    public class SlideshowActivity : BaseActivity
    {
        /// <summary>
        /// Drawables in display order; their count decides when Next leaves the slideshow.
        /// </summary>
        private static readonly int[] Slides =
        {
            Resource.Drawable.welcome_slide_1, Resource.Drawable.welcome_slide_2, Resource.Drawable.welcome_slide_3
        };

        /// <summary>
        /// Index into Slides of the image on screen; a new activity starts at 0.
        /// </summary>
        private int _slide;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.slideshow_layout);
            SupportActionBar.Hide();
            _showPointsAction = false;

            var slide = FindViewById<ImageView>(Resource.Id.ivSlide);
            slide.SetImageResource(Slides[_slide]);
            NavigationButtons.SetOneLongAccentButton(I18N.NEXT, (sender, args) =>
            {
                // The pre-increment moves on before the check: with three slides, taps one and two
                // show slides 2 and 3, and tap three makes _slide 3 and navigates away.
                if (++_slide < Slides.Length)
                {
                    slide.SetImageResource(Slides[_slide]);
                    return;
                }
                EngineUtils.NavigateFromLoadingScreen();
            });
        }
    }
}
