/*
 * Submits the delivery order to the server and reports the outcome. Empty requests and empty
 * replies throw task exceptions, and nothing is caught here. While Model.Lock is held, the reply
 * is applied and an immediate model save is scheduled, whether or not the order was accepted.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.EngineFolder.Network;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.TasksFolder
{
    public class SendDeliveryOrderTask : Task
    {
        public SendDeliveryOrderTask()
            : base("SendDeliveryOrderTask", false)
        {
        }

        public override void ExecuteTask()
        {
            var request = new AddDeliveryOrderRequest();
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            var response = ServerRequester.SendPostRequest(requestString, "add-delivery-order").Result;

            if (string.IsNullOrWhiteSpace(response))
            {
                throw new LpNoResponseException();
            }

            var sendOrderResponse = new AddDeliveryOrderResponse(response);

            ///////////////////////////////
            //Here comes critical section//
            ///////////////////////////////
            lock (Model.Lock)
            {
                ApplyResponseToModel(sendOrderResponse);
                Engine.ScheduleSaveModelImmediately();
            }
        }

        private void ApplyResponseToModel(AddDeliveryOrderResponse response)
        {
            // An accepted order goes to the backend's delivery handler with the server's text, and
            // a rejected one shows that text in an OK message.
            if (response.Accepted)
            {
                LpBackend.Instance.OnDeliveryOrderAccepted(response.ResultText);
            }
            else
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.DeliveryCheckoutResult, response.ResultText);
            }
            // The loading indicator is hidden after either branch, so it stays visible until the
            // outcome has been handed on.
            LpBackend.Instance.Frontend.HideLoadingIndicator();
        }
    }
}
