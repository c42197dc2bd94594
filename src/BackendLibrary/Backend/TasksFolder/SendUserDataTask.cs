/*
 * Sends the user's answers to the partner's personal questionnaire to the user-data server when
 * there are unsent changes. A failure to build the request escapes to the caller. Network and
 * parsing failures inside the try are only logged, and they leave HasUnsentPersonalInfo set, so a
 * later run sends again.
 */
using System;
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.LogFolder;
using Engine = BackendLibrary.Backend.EngineFolder.Engine;

namespace BackendLibrary.Backend.TasksFolder
{
	public class SendUserDataTask : Task
	{
		public SendUserDataTask() : base("SendUserDataTask", false) { }

		public override void ExecuteTask()
		{
			if (Engine.Instance.Model.PartnerInfo == null || !Engine.Instance.Model.HasUnsentPersonalInfo)
				return;

			// The unanswered count equals the total only when no question has an answer, so
			// nothing is sent in that case. An empty question list gives 0 == 0 and also returns.
			if (Engine.Instance.Model.PartnerInfo.Questions.Count(q => !q.HasAnswer()) == Engine.Instance.Model.PartnerInfo.Questions.Count)
			{
				//Do not send request if user skipped personal questionnaire
				return;
			}

			SendUserDataRequest request = new SendUserDataRequest();
			string requestString = request.GenerateRequestAndCatchExceptions();
			if (String.IsNullOrWhiteSpace(requestString))
				throw new LpEmptyRequestException();

			try
			{
				string response = ServerRequester.SendPostRequest(requestString, "send-user-data", 1, Engine.Instance.Model.UserDataServerAddress).Result;
				if (String.IsNullOrWhiteSpace(response))
					throw new LpNoResponseException();

				var sendUserDataResponse = new SendUserDataResponse(response);
				ApplyResponseToModel(sendUserDataResponse);

				// This is cleared after any parsed response, even one whose Result is false,
				// because ApplyResponseToModel only logs a refusal.
				Engine.Instance.Model.HasUnsentPersonalInfo = false;
			}
			catch (Exception e)
			{
				LpLogger.LOG_W("Cannot send user data because of exception: " + e.Message);
			}
		}

		private void ApplyResponseToModel(SendUserDataResponse response)
		{
			if(!response.Result)
				LpLogger.LOG_W("Server does not accept user data");
		}
	}
}
