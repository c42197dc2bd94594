using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Locations;
using Android.Support.V7.App;
using BackendLibrary;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;
using Frontend.Activities;

namespace Frontend
{
    /// <summary>
    /// The choice of the client's district: the district found by the location, or the list of all districts (a tap on one chooses it;
    /// the positive button chooses the first).
    /// </summary>
    public class LpSmartSelectCityMessage : LpMessage, ISmartSelectCityMessage
    {
        private string _text;
        private string _detectedDistrict;
        private string _selectedAnswer;

        public LpSmartSelectCityMessage(ApplicationMessage message) : base(message)
        {
            _text = message.Text;
        }

        private static LocationManager Locations => (LocationManager)Application.Context.GetSystemService(Context.LocationService);

        /// <summary>
        /// Whether the phone's location is on.
        /// </summary>
        public bool CanAutoDetectLocation()
        {
            return Locations.IsProviderEnabled(LocationManager.NetworkProvider);
        }

        /// <summary>
        /// The district that the phone's location is in, or the list of all when it has none.
        /// </summary>
        public void DetectLocation()
        {
            var location = Locations.GetLastKnownLocation(LocationManager.NetworkProvider);
            if (location == null)
            {
                ShowFullDistrictsList(I18N.CANNOT_AUTODETECT_CITY_SELECT_FROM_LIST);
                return;
            }
            LpBackend.Instance.OnLocationDetectedInSmartSelectCityMessage(location.Latitude, location.Longitude, (ApplicationMessage)Message);
        }

        /// <summary>
        /// Whether a ray from the point crosses the polygon's edges an odd number of times.
        /// </summary>
        public bool IsLocationInPolygon(List<DistrictPolygonPoint> districtPolygonPoints, double latitude, double longitude)
        {
            bool inside = false;
            for (int i = 0, j = districtPolygonPoints.Count - 1; i < districtPolygonPoints.Count; j = i++)
            {
                var a = districtPolygonPoints[i];
                var b = districtPolygonPoints[j];
                if (a.Longitude > longitude != b.Longitude > longitude
                    && latitude < (b.Latitude - a.Latitude) * (longitude - a.Longitude) / (b.Longitude - a.Longitude) + a.Latitude)
                {
                    inside = !inside;
                }
            }
            return inside;
        }

        public void UpdateAutoDetectionCityText(string name)
        {
            _detectedDistrict = name;
            ShowAgain();
        }

        public void ShowFullDistrictsList(string text)
        {
            _detectedDistrict = null;
            _text = text;
            ShowAgain();
        }

        public string GetSelectedAnswer()
        {
            return _selectedAnswer;
        }

        protected override void Build(AlertDialog.Builder builder, BaseActivity activity)
        {
            if (_detectedDistrict != null)
            {
                _selectedAnswer = _detectedDistrict;
                builder.SetMessage(_detectedDistrict);
                return;
            }
            var districts = ((ApplicationMessage)Message).Districts.Select(district => district.Name).ToArray();
            _selectedAnswer = districts[0];
            builder.SetTitle(_text).SetMessage(null).SetItems(districts, (sender, args) =>
            {
                _selectedAnswer = districts[args.Which];
                Answer(activity, true);
            });
        }

        /// <summary>
        /// A dialog showing now is shown again with the new content; one not shown yet will show it.
        /// </summary>
        private void ShowAgain()
        {
            var dialog = Dialog;
            if (dialog == null)
            {
                return;
            }
            var activity = (BaseActivity)dialog.Context;
            activity.RunOnUiThread(() =>
            {
                if (dialog.IsShowing)
                {
                    dialog.Dismiss();
                    ShowDialog(activity);
                }
            });
        }
    }
}
