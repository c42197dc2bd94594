/*
 * Asks the server to restore an earlier account, identified by e-mail, phone or a linked social
 * account, and shows the result. If the e-mail, the phone and the Vkontakte, Facebook and Twitter
 * account ids are all empty, the task skips the request and shows the main screen. Otherwise it
 * sends the request and applies the reply while holding Model.Lock. On success it shows the
 * server's text with an action that opens the main screen. On failure it offers a fallback that
 * depends on what the user supplied.
 */
using System.Linq;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
    public class RestorePointsTask : Task
    {
        private readonly string _email;
        private readonly string _phone;

        public RestorePointsTask(string email, string phone, bool isNecessaryTask = false)
            : base("RestorePointsTask", isNecessaryTask)
        {
            _email = email;
            _phone = phone;
        }

        public override void ExecuteTask()
        {
            // All five identifiers must be empty for the early exit, and any single non-empty one
            // is enough to attempt restoration.
            if (string.IsNullOrEmpty(_email) && string.IsNullOrEmpty(_phone) && string.IsNullOrEmpty(
                Engine.Instance.Model.VkontakteAccount.Id)
                && string.IsNullOrEmpty(Engine.Instance.Model.FacebookAccount.Id) &&
                string.IsNullOrEmpty(Engine.Instance.Model.TwitterAccount.Id))
            {
                LpLogger.LOG_W("No fields for restoring account");
                LpBackend.Instance.Frontend.ShowMainScreen();
                return;
            }

            // Only the e-mail and phone are passed to the request constructor.
            var request = new RestoreAccountRequest(_email, _phone);
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            var response = ServerRequester.SendPostRequest(requestString, "restore-account").Result;

            if (string.IsNullOrWhiteSpace(response))
            {
                throw new LpNoResponseException();
            }

            var movePointsResponse = new RestorePointsResponse(response);

            ///////////////////////////////
            //Here comes critical section//
            ///////////////////////////////
            lock (Model.Lock)
            {
                ApplyResponseToModel(movePointsResponse);
            }
        }

        private void ApplyResponseToModel(RestorePointsResponse response)
        {
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            if (response.Success)
            {
                ApplicationMessage.CreateOkMessage(
                    MessageLogicType.RestoreAccountAccepted,
                    response.ResultText,
                    () => { LpBackend.Instance.Frontend.ShowMainScreen(); });
            }
            else
            {
                // When a phone is given without an e-mail, the user is offered a retry by e-mail,
                // provided the partner info has an EditEmail question.
                if (!string.IsNullOrEmpty(_phone) && string.IsNullOrEmpty(_email))
                {
                    var emailQuestions = Engine.Instance.Model
                        .PartnerInfo.Questions.Where(q => q.Type == QuestionType.EditEmail);
                    // The loop returns on its first item, so at most one EditEmail question is
                    // shown. If there is none, the tech support screen below is shown instead.
                    foreach (var emailQuestion in emailQuestions)
                    {
                        LpBackend.Instance.Frontend.ShowRestoreAccountScreen(emailQuestion,
                            I18N.CANT_FIND_PHONE_IN_DATABASE + "\n\n" + I18N.MOVE_POINTS_BY_EMAIL, true);
                        return;
                    }
                    LpBackend.Instance.Frontend.ShowRestoreAccountTechsupportScreen(I18N.MOVE_POINTS_BY_TECHSUPPORT);
                }
                else
                {
                    // Every other failed combination, including a failed attempt with an e-mail,
                    // goes straight to tech support with a not-found message.
                    LpBackend.Instance.Frontend.ShowRestoreAccountTechsupportScreen(
                        I18N.CANT_FIND_EMAIL_IN_DATABASE + "\n\n" + I18N.MOVE_POINTS_BY_TECHSUPPORT);
                }
            }
        }
    }
}
