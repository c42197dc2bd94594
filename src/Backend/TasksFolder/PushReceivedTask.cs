/*
 * Reports a received push to the server and keeps the push id in PushCache when the report seems
 * to fail. The server address comes from the stored persistence fields, using either the IP post
 * URL or the normal one.
 */
using System;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.CacheFolder;

namespace Backend.TasksFolder
{
    public class PushReceivedTask : BackendLibrary.Backend.TasksFolder.Task
    {
        private readonly string _id;
        private readonly string _clientId;

        public PushReceivedTask(string id, string clientId)
            : base("PushReceivedTask", false)
        {
            _id = id;
            _clientId = clientId;
        }


        /// <summary>
        /// Returns once DoActions reaches its first await; the request then finishes on its own.
        /// </summary>
        public override void ExecuteTask()
		{
		    DoActions();
		}

		public async void DoActions()
		{
		    try
		    {
		        var persistenceFields = PersistenceCache.LoadPersistenceFieldsAsObject();

		        var serverUrl = persistenceFields.UseIpAddress ? Server.GetServerByUrl(persistenceFields.ServerUrl).IpUrlPost : Server.GetServerByUrl(persistenceFields.ServerUrl).UrlPost;

                string messageType = "push-received";

		        var answerString = await ServerRequester.SendPostRequest($"<request protocol-version=\"9\" type=\"{messageType}\" client-id=\"{_clientId}\" push-id=\"{_id}\"/>", messageType, 1, serverUrl);
		        // A non-empty reply that does not echo the message type counts as a failure; an
		        // empty or whitespace reply does not.
		        if (!string.IsNullOrWhiteSpace(answerString) && !answerString.Contains(messageType))
		        {
		            HandleError();
		        }
		    }
		    catch (Exception)
		    {
		        HandleError();
		    }
		}

		void HandleError()
		{
		    PushCache.Save(_id);
		}
    }
}
