/*
 * Builds the restore-account request from two sources: the social account ids in the engine's
 * model, and the e-mail and phone given at construction, which are written as CDATA children.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Восстановление счета по e-mail, телефону или аккаунтам в соцсетях.
    /// </summary>
    public class RestoreAccountRequest : Request
    {
        private readonly string _email;
        private readonly string _phone;

        public RestoreAccountRequest(string email, string phone)
            : base("restore-account")
        {
            _email = email;
            _phone = phone;
        }

        public override void Generate()
        {
            Model model = Engine.Instance.Model;
            StartRequest();
            // Id is read directly from each of the three accounts, so all three must be non-null.
            // Otherwise Generate throws, the failure is logged, and
            // GenerateRequestAndCatchExceptions returns null.
            Writer.WriteAttribute("vkontakte-id", model.VkontakteAccount.Id);
            Writer.WriteAttribute("facebook-id", model.FacebookAccount.Id);
            Writer.WriteAttribute("twitter-id", model.TwitterAccount.Id);
            // A null e-mail or phone simply leaves that child element out.
            Writer.WriteText("email", _email);
            Writer.WriteText("phone", _phone);
            EndRequest();
        }
    }
}
