using Android.App;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;

namespace Frontend.Customviews
{
    /// <summary>
    /// The application: creates the backend with its frontend and the platform configuration.
    /// </summary>
    [Application(Label = "@string/app_name", Icon = "@drawable/icon", Theme = "@style/SyveTorTheme")]
    public class LpApplication : Application
    {
        public override void OnCreate()
        {
            base.OnCreate();
            LpBackend.Initialize(new LpFrontend(), new LpPlatformConfiguration(this));
        }

        /// <summary>
        /// Geofences are monitored by the platform's location services, which this device does not have: the zones are reported only.
        /// </summary>
        public static void UpdateGeofenceZonesAndInitGeofencing()
        {
            var geofencingModule = Engine.GeofencingModule ?? GeofencingCache.Load();
            if (geofencingModule != null && geofencingModule.AreGeofencesEnabled() && geofencingModule.GeofenceZones.Count > 0)
            {
                LpLogger.LOG_W("No location services on this device: " + geofencingModule.GeofenceZones.Count + " geofence zones are not monitored");
            }
        }
    }
}
