/*
 * Geofencing settings: zone list, version, a disable timestamp, and a saved client id and server
 * URL usable without a running engine. The constructor needs Engine.Instance to pick the IP or
 * regular post URL of the persisted server.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder.Geofencing
{
    [Serializable]
    [DataContract]
    [KnownType(typeof (GeofenceZone))]
    public class GeofencingModule
    {
        [DataMember] public long Version { get; set; }

        [DataMember] public long DisableTimestamp { get; set; } //ms after 1970

        [DataMember] public string SavedClientId { get; set; }

        [DataMember] public string SavedServerUrl { get; set; }

        public string ClientId
        {
            // While the engine runs, the live model's client id wins over the saved one; the
            // setter only changes the saved copy.
            get { return Engine.IsRunning() ? Engine.Instance.Model.ClientId : SavedClientId; }
            set { SavedClientId = value; }
        }

        [DataMember] public List<GeofenceZone> GeofenceZones { get; set; }

        public GeofencingModule(long version)
        {
            Version = version;
            GeofenceZones = new List<GeofenceZone>();
            SavedServerUrl = Engine.Instance.PersistenceFields.UseIpAddress
                ? Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).IpUrlPost
                : Server.GetServerByUrl(Engine.Instance.PersistenceFields.ServerUrl).UrlPost;
        }

        public bool AreGeofencesEnabled()
        {
            // Geofences stay off until server UTC time in milliseconds reaches DisableTimestamp;
            // with 5000, time 4999 gives false and 5000 gives true.
            return LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow)>=DisableTimestamp;
        }
    }
}
