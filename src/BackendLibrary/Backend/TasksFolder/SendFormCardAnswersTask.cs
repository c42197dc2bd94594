/*
 * Sends the user's answers for one form card to the server's submit-form endpoint and reports the
 * outcome. The card goes to the request builder, and empty requests or replies throw task
 * exceptions. The reply is applied while Model.Lock is held, and an immediate save is scheduled
 * whether or not the submission succeeded.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Cards.Coupons;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.CacheFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendFormCardAnswersTask : Task
    {
        private readonly FormCard _formCard;

        public SendFormCardAnswersTask(FormCard formCard)
            : base("SendFormCardAnswersTask", false)
        {
            _formCard = formCard;
        }

        public override void ExecuteTask()
        {
            var request = new SubmitFormRequest(_formCard);
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            var response = ServerRequester.SendPostRequest(requestString, "submit-form").Result;

            if (string.IsNullOrWhiteSpace(response))
            {
                throw new LpNoResponseException();
            }

            var submitFormResponse = new SubmitFormResponse(response);

            ///////////////////////////////
            //Here comes critical section//
            ///////////////////////////////
            lock (Model.Lock)
            {
                ApplyResponseToModel(submitFormResponse);
                Engine.ScheduleSaveModelImmediately();
            }
        }

        private void ApplyResponseToModel(SubmitFormResponse response)
        {
            if (response.Success)
            {
                // On success, the server's text is shown with an action that opens the main
                // screen.
                ApplicationMessage.CreateOkMessage(
                    MessageLogicType.SubmitFormResult, response.ResultText, () => { LpBackend.Instance.Frontend.ShowMainScreen(); });
                // A successful submission also triggers ScheduleUberSync, while a failed one does
                // not.
                Engine.ScheduleUberSync();
            }
            else
            {
                // On failure, the same message type is shown without any follow-up action.
                ApplicationMessage.CreateOkMessage(MessageLogicType.SubmitFormResult, response.ResultText);
            }
        }
    }
}
