// Stand-in for the phone's location services: Android.Locations (the location manager) and the geofencing of Google Play
// services (Android.Gms.Location), the members the app calls. The phone has no position until the device puts it somewhere
// (DeviceLocation.MoveTo, the device's `location` command); a move into or out of a registered geofence is delivered to the
// app through the geofence's PendingIntent, as Play services deliver it.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;

namespace Android.Locations
{
    public class Location : Java.Lang.Object
    {
        internal Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }

        public double Longitude { get; }
    }

    public class LocationManager : Java.Lang.Object
    {
        public const string NetworkProvider = "network";

        internal static readonly LocationManager Instance = new LocationManager();

        /// <summary>The location is on once the phone has a position.</summary>
        public bool IsProviderEnabled(string provider)
        {
            // The provider name is ignored here: every provider counts as on once the phone has a
            // position. Android answers per provider from the device settings.
            return DeviceLocation.Current != null;
        }

        public Location GetLastKnownLocation(string provider)
        {
            return DeviceLocation.Current;
        }
    }

    /// <summary>Stand-in only (the host's side): where the phone is.</summary>
    public static class DeviceLocation
    {
        internal static Location Current;

        /// <summary>Puts the phone at the place: the geofences it enters or leaves are triggered.</summary>
        public static void MoveTo(double latitude, double longitude)
        {
            var before = Current;
            Current = new Location(latitude, longitude);
            Android.Gms.Location.GeofencingClient.OnMoved(before, Current);
        }
    }
}

namespace Android.Gms.Location
{
    using Android.Locations;

    public interface IGeofence
    {
        string RequestId { get; }
    }

    public static class Geofence
    {
        public const int GeofenceTransitionEnter = 1;
        public const int GeofenceTransitionExit = 2;
        public const long NeverExpire = -1;
    }

    public class GeofenceBuilder : Java.Lang.Object
    {
        private readonly Region region = new Region();

        public GeofenceBuilder SetRequestId(string requestId)
        {
            region.RequestId = requestId;
            return this;
        }

        public GeofenceBuilder SetCircularRegion(double latitude, double longitude, float radius)
        {
            (region.Latitude, region.Longitude, region.Radius) = (latitude, longitude, radius);
            return this;
        }

        public GeofenceBuilder SetExpirationDuration(long durationMillis)
        {
            // The duration is dropped, so a geofence here stays registered until it is removed.
            // Play services drop a geofence once its duration has passed.
            return this;
        }

        public GeofenceBuilder SetTransitionTypes(int transitionTypes)
        {
            region.TransitionTypes = transitionTypes;
            return this;
        }

        public IGeofence Build()
        {
            return region;
        }

        internal sealed class Region : Java.Lang.Object, IGeofence
        {
            public string RequestId { get; set; }
            internal double Latitude;
            internal double Longitude;
            internal float Radius;
            internal int TransitionTypes;

            /// <summary>Within the radius, in metres along the earth's surface.</summary>
            internal bool Contains(Location location)
            {
                if (location == null)
                {
                    return false;
                }
                double Radians(double degrees) => degrees * Math.PI / 180;
                var a = Math.Pow(Math.Sin(Radians(location.Latitude - Latitude) / 2), 2) + Math.Cos(Radians(Latitude)) * Math.Cos(Radians(location.Latitude))
                    * Math.Pow(Math.Sin(Radians(location.Longitude - Longitude) / 2), 2);
                return 2 * 6371000 * Math.Asin(Math.Sqrt(a)) <= Radius;
            }
        }
    }

    public class GeofencingRequest : Java.Lang.Object
    {
        internal readonly IList<IGeofence> Geofences;

        private GeofencingRequest(IList<IGeofence> geofences)
        {
            Geofences = geofences;
        }

        public class Builder : Java.Lang.Object
        {
            private readonly List<IGeofence> geofences = new List<IGeofence>();

            public Builder AddGeofences(IList<IGeofence> geofences)
            {
                this.geofences.AddRange(geofences);
                return this;
            }

            public GeofencingRequest Build()
            {
                return new GeofencingRequest(geofences.ToList());
            }
        }
    }

    public static class LocationServices
    {
        public static GeofencingClient GetGeofencingClient(Context context)
        {
            return GeofencingClient.Instance;
        }
    }

    public class GeofencingClient : Java.Lang.Object
    {
        internal static readonly GeofencingClient Instance = new GeofencingClient();
        private static readonly List<KeyValuePair<GeofenceBuilder.Region, PendingIntent>> Registered = new List<KeyValuePair<GeofenceBuilder.Region, PendingIntent>>();

        public void AddGeofences(GeofencingRequest request, PendingIntent pendingIntent)
        {
            lock (Registered)
            {
                // Adding fires nothing for a fence the phone is already inside. Play services by
                // default report such a fence as entered at once.
                Registered.RemoveAll(r => request.Geofences.Any(g => g.RequestId == r.Key.RequestId));
                Registered.AddRange(request.Geofences.Select(g => new KeyValuePair<GeofenceBuilder.Region, PendingIntent>((GeofenceBuilder.Region)g, pendingIntent)));
            }
        }

        public void RemoveGeofences(PendingIntent pendingIntent)
        {
            lock (Registered)
            {
                // Registrations are matched by the ComponentType of the first of each
                // PendingIntent's Intents, not by PendingIntent equality as in Play services.
                Registered.RemoveAll(r => r.Value.Intents[0].ComponentType == pendingIntent.Intents[0].ComponentType);
            }
        }

        /// <summary>Each geofence entered or left, as its transition types ask, to its PendingIntent.</summary>
        internal static void OnMoved(Location before, Location now)
        {
            List<KeyValuePair<GeofenceBuilder.Region, PendingIntent>> registered;
            lock (Registered)
            {
                registered = Registered.ToList();
            }
            foreach (var geofence in registered)
            {
                var transition = !geofence.Key.Contains(before) && geofence.Key.Contains(now) ? Geofence.GeofenceTransitionEnter
                    : geofence.Key.Contains(before) && !geofence.Key.Contains(now) ? Geofence.GeofenceTransitionExit : 0;
                if ((transition & geofence.Key.TransitionTypes) != 0)
                {
                    // Here each broadcast carries one geofence and one transition, whereas Play
                    // services may report several triggering geofences in one event. Dwell
                    // transitions are never produced.
                    geofence.Value.SendBroadcast(new Intent().PutExtra(GeofencingEvent.TransitionExtra, transition)
                        .PutExtra(GeofencingEvent.GeofencesExtra, geofence.Key.RequestId));
                }
            }
        }
    }

    public class GeofencingEvent : Java.Lang.Object
    {
        internal const string TransitionExtra = "gms.geofence_transition";
        internal const string GeofencesExtra = "gms.geofence_ids";

        public bool HasError { get; private set; }

        public int GeofenceTransition { get; private set; }

        public IList<IGeofence> TriggeringGeofences { get; private set; }

        public static GeofencingEvent FromIntent(Intent intent)
        {
            var ids = intent.GetStringExtra(GeofencesExtra);
            return new GeofencingEvent
            {
                HasError = ids == null,
                GeofenceTransition = intent.GetIntExtra(TransitionExtra, 0),
                TriggeringGeofences = (ids ?? "").Split('\n').Select(id => (IGeofence)new GeofenceBuilder().SetRequestId(id).Build()).ToList()
            };
        }
    }
}
