/*
 * Extends the text-field message with five star views in its own layout. BuildView, called from
 * the base Build, gives each star the icon font and a click that sets the rating and redraws every
 * star.
 */
using Android.Views;
using Android.Widget;
using BackendLibrary.Backend.Utils.Messages;
using Frontend.Helpers;

namespace Frontend
{
    /// <summary>
    /// A message with a rating of one to five stars (a tap on a star sets it) and a text field.
    /// </summary>
    public class LpMessageWithStarsAndTextField : LpMessageWithTextField, IMessageWithStarsAndTextField
    {
        /// <summary>
        /// Left to right in rating order: the star at index i stands for rating i + 1.
        /// </summary>
        private static readonly int[] StarIds = { Resource.Id.star_1, Resource.Id.star_2, Resource.Id.star_3, Resource.Id.star_4, Resource.Id.star_5 };
        /// <summary>
        /// Starts at 0, so the dialog opens with all stars empty, and GetRatingNumber gives 0 until
        /// a star is tapped.
        /// </summary>
        private int _rating;

        public LpMessageWithStarsAndTextField(Message message) : base(message)
        {
        }

        protected override int Layout => Resource.Layout.message_stars;

        public int GetRatingNumber()
        {
            return _rating;
        }

        protected override void BuildView(View view)
        {
            var stars = new TextView[StarIds.Length];
            for (int i = 0; i < stars.Length; i++)
            {
                // A per-iteration copy, because the loop's i is shared by all closures; the third
                // star's click sets 3, not 5.
                int rating = i + 1;
                stars[i] = view.FindViewById<TextView>(StarIds[i]);
                stars[i].SetTypeface(FontsLoader.LoadTypeface(view.Context, FontsLoader.IconFontFilename), Android.Graphics.TypefaceStyle.Normal);
                stars[i].Click += (sender, args) =>
                {
                    _rating = rating;
                    ShowRating(stars);
                };
            }
            ShowRating(stars);
        }

        private void ShowRating(TextView[] stars)
        {
            for (int i = 0; i < stars.Length; i++)
            {
                // Stars below the rating are full: rating 3 fills indices 0 to 2 and leaves 3 and
                // 4 empty.
                stars[i].Text = i < _rating ? FontsLoader.IconFontSymbols.StarFull : FontsLoader.IconFontSymbols.StarEmpty;
            }
        }
    }
}
