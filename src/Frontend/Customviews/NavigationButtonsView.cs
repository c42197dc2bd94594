using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Frontend.Customviews
{
    /// <summary>
    /// The buttons at the bottom of a screen: one long accent button.
    /// </summary>
    public class NavigationButtonsView : LinearLayout
    {
        private readonly Button _longAccentButton;

        public NavigationButtonsView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.navigation_buttons_view, this, true);
            _longAccentButton = FindViewById<Button>(Resource.Id.long_accent_button);
        }

        /// <summary>
        /// Enables or disables the buttons too.
        /// </summary>
        public new bool Enabled
        {
            get { return base.Enabled; }
            set
            {
                base.Enabled = value;
                _longAccentButton.Enabled = value;
            }
        }

        public void SetOneLongAccentButton(string text, EventHandler action)
        {
            _longAccentButton.Text = text;
            _longAccentButton.Click += action;
        }
    }
}
