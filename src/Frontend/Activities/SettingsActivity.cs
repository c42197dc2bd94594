/*
 * Builds the settings list. Item shows or hides each layout row by a backend flag and wires it to
 * an action. The city and language rows open a list dialog through Choose, and the tapped index
 * maps back into the same model list to get the id sent to the backend. The other rows call
 * backend or frontend screens directly. The info row is always visible; the debug row appears only
 * in a debug configuration.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Utils.i18n;
using AlertDialog = Android.Support.V7.App.AlertDialog;

namespace Frontend.Activities
{
    /// <summary>
    /// The settings the partner's application has: city, language, personal info, restoring the points, the terms of use, the
    /// info screen, and the debug screen in a test build.
    /// </summary>
    [Activity(Theme = "@style/SyveTorTheme", LaunchMode = LaunchMode.SingleTop, ScreenOrientation = ScreenOrientation.Portrait)]
    public class SettingsActivity : BaseActivity
    {
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout.settings_layout);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            _showPointsAction = false;

            var backend = LpBackend.Instance;
            var model = backend.Model;
            // The names array keeps the order of model.Cities, so a dialog index is a city index:
            // a tap on the third name sends model.Cities[2].Id. The same pairing holds for
            // languages below.
            Item(Resource.Id.tvSettingsChangeCity, backend.NeedToShowChangeCityButton, () => Choose(model.TextToAskCity,
                model.Cities.Select(city => city.Name).ToArray(), index => backend.OnSelectedCityOnSettingsScreen(model.Cities[index].Id)));
            Item(Resource.Id.tvSettingsChangeLanguage, backend.NeedToShowChangeLanguageButton, () => Choose(model.TextToAskLanguage,
                model.Languages.Select(language => language.Name).ToArray(),
                index => backend.OnSelectedLanguageOnSettingsScreen(model.Languages[index].Id)));
            Item(Resource.Id.tvSettingsPersonalInfo, backend.IsFeatureActive("show-pis-on-info-screen"),
                () => backend.Frontend.ShowPersonalInfoScreen(true, WhenShow.Default));
            Item(Resource.Id.tvSettingsRestorePoints, backend.IsFeatureActive("restore-points-screen"), backend.ShowRestoreAccountScreen);
            // When ExternalRegistrationSettings is null, OpenUrl receives a null link.
            Item(Resource.Id.tvSettingsEula, backend.NeedToShowEulaText(WhenShow.Default),
                () => backend.OpenUrl(backend.ExternalRegistrationSettings?.EulaLink, false));
            Item(Resource.Id.tvSettingsInfo, true, backend.Frontend.ShowInfoScreen);
            Item(Resource.Id.tvSettingsDebug, backend.PlatformConfiguration.IsDebugConfiguration, backend.Frontend.ShowDebugScreen);
        }

        /// <summary>
        /// A row gets its click handler even when hidden; a Gone view takes no space and can't be
        /// tapped.
        /// </summary>
        private void Item(int itemId, bool visible, Action onClick)
        {
            var item = FindViewById(itemId);
            item.Visibility = visible ? ViewStates.Visible : ViewStates.Gone;
            // Each call adds another handler, so wiring each row once, in OnCreate, keeps one
            // action per tap.
            item.Click += (sender, args) => onClick();
        }

        /// <summary>
        /// SetItems reports the tapped position in args.Which and closes the dialog on a tap;
        /// Cancel only closes it.
        /// </summary>
        private void Choose(string title, string[] items, Action<int> onSelected)
        {
            new AlertDialog.Builder(this).SetTitle(title).SetItems(items, (sender, args) => onSelected(args.Which))
                .SetNegativeButton(I18N.CANCEL, (sender, args) => { }).Show();
        }
    }
}
