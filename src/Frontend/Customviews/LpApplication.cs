/*
 * Sets up the backend once per process with this platform's frontend and configuration, and
 * registers geofences with the platform location services. Geofence set-up rebuilds the whole
 * registration from the engine's geofencing module or, failing that, from the cached one. It can
 * therefore be called again whenever the zones change.
 */
using System.Linq;
using Android.App;
using Android.Content;
using Android.Gms.Location;
using BackendLibrary;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using Frontend.Helpers;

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
            // Application.OnCreate runs before any activity, service or receiver of the process,
            // so they all find the backend initialized.
            LpBackend.Initialize(new LpFrontend(), new LpPlatformConfiguration(this));
        }

        /// <summary>
        /// The geofence zones, while they are enabled, are monitored by the platform's location services: entering one is a
        /// broadcast to GeofenceBroadcastReceiver.
        /// </summary>
        public static void UpdateGeofenceZonesAndInitGeofencing()
        {
            // The cached module is the fallback when the engine has none.
            var geofencingModule = Engine.GeofencingModule ?? GeofencingCache.Load();
            var geofencing = LocationServices.GetGeofencingClient(Context);
            // Request code 0 with the same explicit intent and UpdateCurrent yields the same
            // PendingIntent on each call, so RemoveGeofences removes what an earlier call added.
            var receiver = PendingIntent.GetBroadcast(Context, 0, new Intent(Context, typeof(GeofenceBroadcastReceiver)), PendingIntentFlags.UpdateCurrent);
            // Clearing first makes an update replace the old set, and leaves nothing registered
            // when zones are disabled or empty.
            geofencing.RemoveGeofences(receiver);
            if (geofencingModule != null && geofencingModule.AreGeofencesEnabled() && geofencingModule.GeofenceZones.Count > 0)
            {
                LpLogger.LOG_I("Monitoring " + geofencingModule.GeofenceZones.Count + " geofence zones");
                // Each zone becomes a circular geofence keyed by its Id that never expires and
                // fires on entry only; a zone of radius 150 registers a circle of 150 metres.
                geofencing.AddGeofences(new GeofencingRequest.Builder().AddGeofences(geofencingModule.GeofenceZones.Select(zone => new GeofenceBuilder()
                    .SetRequestId(zone.Id).SetCircularRegion(zone.Latitude, zone.Longitude, (float)zone.Radius).SetExpirationDuration(Geofence.NeverExpire)
                    .SetTransitionTypes(Geofence.GeofenceTransitionEnter).Build()).ToList()).Build(), receiver);
            }
        }
    }
}
