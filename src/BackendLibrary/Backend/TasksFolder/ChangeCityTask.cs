/*
 * Asks the server to change the city and stores the PublicId and ClientId it returns. ExecuteTask
 * builds and posts the request, parses the reply and applies it under Model.Lock. It throws on an
 * empty request or an empty reply, and in either case the model is not touched.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class ChangeCityTask : Task
    {
        public ChangeCityTask(bool isNecessaryTask)
            : base("ChangeCityTask", isNecessaryTask)
        {
        }

        public override void ExecuteTask()
        {
			ChangeCityRequest request = new ChangeCityRequest();
			string requestString = request.GenerateRequestAndCatchExceptions();
			
			if (string.IsNullOrWhiteSpace(requestString))
			{
				throw new LpEmptyRequestException();
			}
			
			// A necessary run passes 3 as the retry count to SendPostRequest, and an optional run
			// passes 1.
			int retriesCount = IsNecessaryTask ? 3 : 1;
			string responseString = ServerRequester.SendPostRequest(
				requestString,
				"change-city",
				retriesCount, null).Result;


			if (string.IsNullOrWhiteSpace(responseString))
			{
				throw new LpNoResponseException();
			}

			ChangeCityResponse response = new ChangeCityResponse(responseString);

			lock (Model.Lock)
			{
				ApplyResponseToModel(response);
			}
			
            // Only optional runs reach this call, and only after the model was updated. Any
            // exception thrown above skips it.
            if (!IsNecessaryTask)
            {
                FailEventsHandler.OnChangeCityOnInfoScreen();
            }
        }
		
		/// <summary>
		/// The caller must hold Model.Lock. ModelCache.SaveClientId is called only after both ids
		/// are assigned.
		/// </summary>
		private void ApplyResponseToModel(ChangeCityResponse response)
		{
			Engine.Instance.Model.PublicId = response.PublicId;
			Engine.Instance.Model.ClientId = response.ClientId;
			ModelCache.SaveClientId();
		}
    }
}
