/*
 * A serializable, immutable geofence zone: a string id, a centre latitude and longitude, and a
 * radius. The constructor assigns each field once, and they are exposed as readonly data members.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Geofencing
{
    [Serializable]
    [DataContract]
    public class GeofenceZone
    {
        [DataMember] public readonly string Id;
        [DataMember] public readonly double Latitude;
        [DataMember] public readonly double Longitude;
        [DataMember] public readonly double Radius;

        public GeofenceZone(string id, double latitude, double longitude, double radius)
        {
            Id = id;
            Latitude = latitude;
            Longitude = longitude;
            Radius = radius;
        }
    }
}
