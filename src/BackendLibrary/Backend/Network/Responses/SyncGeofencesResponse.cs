/*
 * Reads a geofence sync: the data version and the list of circular zones. Each zone is a string
 * id, a centre latitude and longitude, and a radius.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    public class SyncGeofencesResponse : Response
    {
        public long Version { get; private set; }
        public List<GeofenceZone> GeofenceZones { get; private set; }

        public SyncGeofencesResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            Version = RootElement.Long("version");
            // Zone ids are read as strings from an attribute, unlike the integer ids used by the
            // other lists.
            GeofenceZones = RootElement.Items("geofence-zones", zone => new GeofenceZone(zone.GetAttributeValue("id"),
                zone.Double("latitude"), zone.Double("longitude"), zone.Double("radius")));
        }
    }
}
