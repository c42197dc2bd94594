/*
 * Posts an XML request to the processing server and returns its reply text. The URL is the model's
 * server address plus "API/1.0/" plus type, e.g. type "payment-intent" gives the address followed
 * by "API/1.0/payment-intent"; an answer that is not a string becomes null.
 */
using System;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;
using RestSharp;

namespace BackendLibrary.Backend.PaymentProcessing
{
    public class PPServerRequester : AbstractSimpleServerRequester
    {
        public static async Task<string> SendPostRequest(string request, string type)
        {
            var url = Engine.Instance.Model.PPServerAddress + "API/1.0" + "/" + type;
            var answer = await AbstractSimpleServerRequester.SendPostRequest(url, type, request, nameof(PPServerRequester), 50000, 1, true);
            if (!(answer is string))
            {
                return null;
            }
            return answer as string;
        }
    }
}
