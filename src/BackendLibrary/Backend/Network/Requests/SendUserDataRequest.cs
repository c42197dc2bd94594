/*
 * Builds the send-user-data request. It carries the model's user data last edit timestamp and an
 * answers list with each personal-info question that has an answer.
 */
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    public class SendUserDataRequest : Request
    {
        public SendUserDataRequest()
            : base("send-user-data")
        {
        }

        public override void Generate()
        {
            StartRequest();
            Writer.WriteAttribute("user-data-last-edit-timestamp", Engine.Instance.Model.UserDataLastEditTimestamp);
            Writer.WriteAnswers(LpBackend.Instance.PersonalInfoQuestions);
            EndRequest();
        }
    }
}
