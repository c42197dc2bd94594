/*
 * Builds the sync-geofences request. Its only payload is the geofence version held in the engine's
 * model, read when Generate runs.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class SyncGeofencesRequest : Request
    {
        public SyncGeofencesRequest()
            : base("sync-geofences")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("geofences-version", Engine.Instance.Model.GeofenceVersion);
            EndRequest();
        }
    }
}
