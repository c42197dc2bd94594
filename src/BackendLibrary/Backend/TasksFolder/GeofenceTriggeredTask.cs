/*
 * Reports to the server that a geofence zone was triggered and applies any server instruction to
 * pause geofencing. ExecuteTask starts the async DoGeofenceActions and does not wait for it, so
 * the task finishes before the reply arrives. DoGeofenceActions stops early if the geofencing
 * module cannot be loaded or geofences are disabled. Otherwise it builds the request XML by hand,
 * posts it once to the saved server URL, stores any disable timestamp from the reply, and sends an
 * analytics event. Exceptions are logged and reported as a failure event instead of propagating.
 */
namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder;
    using Backend.Network.Requests;
    using Backend.Network.ResponseParser;
    using Backend.Network.Responses;
    using CacheFolder;
    using Exceptions;
    using LogFolder;
    using System;
    using System.IO;
    using System.Threading.Tasks;
    using System.Xml.Linq;

    /// <summary>
    /// Задача отсылает на сервер уведомление о срабатывании геозоны
    /// </summary>
    public class GeofenceTriggeredTask : Task
    {
        private readonly string _geofenceZoneId;

        /// <summary>
        /// ctor
        /// </summary>
        /// <param name="geofenceZoneId">Id геозоны</param>
        public GeofenceTriggeredTask(string geofenceZoneId) : base("GeofenceTriggeredTask", false)
        {
            _geofenceZoneId = geofenceZoneId;
        }

        public override void ExecuteTask()
        {
            DoGeofenceActions();
        }

        /// <summary>
        /// Because the method is async void, its exceptions cannot reach the caller, so the catch
        /// block below is the only error handling.
        /// </summary>
        public async void DoGeofenceActions()
        {
            try
            {
                if (Engine.GeofencingModule == null)
                {
                    // Loaded lazily and kept on the engine, so later triggers reuse the same
                    // module.
                    Engine.GeofencingModule = GeofencingCache.Load();
                }

                // Если по каким-либо причинам загрузить объект не получилось - пропускаем уведомление о геозоне
                if (Engine.GeofencingModule == null)
                {
                    return;
                }

                if (!Engine.GeofencingModule.AreGeofencesEnabled())
                {
                    LpLogger.LOG_I($"Cant send geofence to server because of disable flag. GeozoneId: {_geofenceZoneId}", null, null);
                    return;
                }

                // Если настройки с сервера не были получены(приложение ни разу ни закрывалось), отправка идет на адрес сервера по умолчанию. Иначе - по адреса из настроек
                var serverUrl = Engine.GeofencingModule.SavedServerUrl;
                // The same string serves as the request type attribute and as the endpoint name
                // passed to SendPostRequest.
                const string type = "geofence-triggered";
                var clientId = Engine.GeofencingModule.ClientId;
                var timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.Now);
                var requestString = $"<request protocol-version=\"9\" type=\"{type}\" client-id=\"{clientId}\" current-client-timestamp=\"{timestamp}\" geofence-id=\"{_geofenceZoneId}\"/>";
                
                // One attempt, sent to the URL saved in the geofencing module rather than to the
                // default address.
                var responseString = await ServerRequester.SendPostRequest(requestString, type, 1, serverUrl);

                // Парсинг сообщения от сервера
                if (!string.IsNullOrWhiteSpace(responseString))
                {
                    var doc = XDocument.Load(new StringReader(responseString));

                    // When the reply contains disable-geofencing, its until-timestamp becomes
                    // DisableTimestamp. The module is saved to the cache, so the copy loaded on
                    // later triggers carries the pause too.
                    if (doc.Root != null && doc.Root.Contains("disable-geofencing"))
                    {
                        var until = Convert.ToInt64(doc.Root.Element("disable-geofencing").Attribute("until-timestamp").Value);
                        Engine.GeofencingModule.DisableTimestamp = until;
                        GeofencingCache.Save(Engine.GeofencingModule);
                    }

                    // The success event is sent for any non-blank reply, whether or not it
                    // disabled geofencing; a blank reply sends no event at all.
                    LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GEOFENCING", "SEND_ZONE_SUCCESS", _geofenceZoneId, 0);
                }
            }
            catch (Exception ex)
            {
                LpLogger.LOG_E($"We were in geozone: {_geofenceZoneId} but we cant do our functions", ex, null);
                LpBackend.Instance.Frontend.GetLpGoogleAnalyticsTracker().SendEvent("GEOFENCING", "SEND_ZONE_FAIL", _geofenceZoneId, 0);
            }
        }
    }
}
