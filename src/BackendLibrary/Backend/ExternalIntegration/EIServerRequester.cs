/*
 * Posts external-integration requests and reduces the outcome to three cases, which the tasks
 * check in order. It returns null when the base sender gave back no string, the constant ERROR
 * when the body does not mention the request type, and the body itself otherwise.
 */
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.ExternalIntegration
{
    public class EIServerRequester : AbstractSimpleServerRequester
    {
        public const string ERROR = "ERROR";
        public static async Task<string> SendPostRequest(string request, string type)
        {
            // This four-argument call is the inherited overload, not recursion; for type
            // "sms-verification" the URL becomes ServerUrl + "/1.0/sms-verification".
            var result = await SendPostRequest(Engine.Instance.Model.PartnerInfo.ExternalIntegration.ServerUrl + "/1.0" + "/" + type, type, request, "EIServerRequester");
            var response = result as string;
            if (response != null)
            {
                // Contains is a case-sensitive substring test, so a body that names the type
                // anywhere passes.
                if (response.Contains(type))
                {
                    return response;
                }

                LpLogger.LOG_E("Error type response from EIS: " + result);
                return ERROR;
            }

            return null;
        }
    }
}
