/*
 * Fetches the geofence zones from the server and replaces the engine's geofencing module with a
 * new one built from the reply. Failures to build the request or to get a response are thrown
 * before anything is changed.
 */
using System;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder.Geofencing;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SyncGeofencesTask : Task
	{
		public SyncGeofencesTask() : base("SyncGeofencesTask", false) { }

		public override void ExecuteTask()
		{
			SyncGeofencesRequest request = new SyncGeofencesRequest();
			string requestString = request.GenerateRequestAndCatchExceptions();
			if (String.IsNullOrWhiteSpace(requestString))
				throw new LpEmptyRequestException();

			string response = ServerRequester.SendPostRequest(requestString, "sync-geofences", 1, null).Result;
			if (String.IsNullOrWhiteSpace(response))
				throw new LpNoResponseException();

			SyncGeofencesResponse syncGeofencesResponse = new SyncGeofencesResponse(response);
			// The module is rebuilt rather than patched, so zones from an earlier sync are
			// dropped. The version is also copied into the model.
			Engine.GeofencingModule = new GeofencingModule(syncGeofencesResponse.Version);
			Engine.Instance.Model.GeofenceVersion = syncGeofencesResponse.Version;
			Engine.GeofencingModule.GeofenceZones = syncGeofencesResponse.GeofenceZones;

			LpLogger.LOG_W("Geozones were updated. Count: " + Engine.GeofencingModule.GeofenceZones.Count);
			// The client id is stamped before saving so the cached module carries it. The frontend
			// is told to refresh only after the cache holds the new zones.
			Engine.GeofencingModule.SavedClientId = Engine.Instance.Model.ClientId;
			GeofencingCache.Save(Engine.GeofencingModule);

			LpBackend.Instance.Frontend.UpdateGeofenceZones();
		}
	}
}
