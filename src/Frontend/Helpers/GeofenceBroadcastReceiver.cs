using Android.Content;
using Android.Gms.Location;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.TasksFolder;

namespace Frontend.Helpers
{
    /// <summary>
    /// The location services' word that the phone entered geofence zones: the servers are told of each.
    /// </summary>
    [BroadcastReceiver(Exported = false)]
    public class GeofenceBroadcastReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            var geofencingEvent = GeofencingEvent.FromIntent(intent);
            // Errors and every transition other than entering are dropped.
            if (geofencingEvent.HasError || geofencingEvent.GeofenceTransition != Geofence.GeofenceTransitionEnter)
            {
                return;
            }
            foreach (var geofence in geofencingEvent.TriggeringGeofences)
            {
                // One task per zone that was entered, named by the request id the zone was
                // registered with.
                Engine.ScheduleTask(new GeofenceTriggeredTask(geofence.RequestId));
            }
        }
    }
}
