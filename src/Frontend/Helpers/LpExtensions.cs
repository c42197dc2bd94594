/*
 * Adds an AnimateAlphaAppearance extension method to Android views, so any View can call it as
 * view.AnimateAlphaAppearance().
 */
using Android.Animation;
using Android.Graphics.Drawables;
using Android.Text.Style;
using Android.Text;
using Android.Util;
using Android.Views;
using BackendLibrary.Utils.i18n;
using Color = Android.Graphics.Color;
using Newtonsoft.Json;
using StringBuilder = System.Text.StringBuilder;

namespace Frontend.Helpers
{
    public static class LpExtensions
    {
        public static void AnimateAlphaAppearance(this View view)
        {
        }
    }

}
