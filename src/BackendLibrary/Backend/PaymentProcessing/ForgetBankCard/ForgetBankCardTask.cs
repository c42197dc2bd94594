/*
 * Asks the payment processing server to unbind one saved card and mirrors the outcome locally. The
 * request is built and posted synchronously, and a null reply throws LpNoResponseException.
 * Otherwise the parsed status decides between removing the card from the in-memory list and
 * refreshing its screen, or showing the server's message.
 */
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using System.Threading.Tasks;

namespace BackendLibrary.Backend.PaymentProcessing.ForgetBankCard
{
    public class ForgetBankCardTask : TasksFolder.Task, IPaymentProcessingTask
    {
        private readonly BankCard _card;

        public ForgetBankCardTask(BankCard card)
            : base("ForgetBankCardTask", false)
        {
            _card = card;
        }

        public override void ExecuteTask()
        {
            var request = new ForgetBankCardRequest();
            var requestString = request.Generate(_card);

            Task<string> forgetBankCardTask = PPServerRequester.SendPostRequest(requestString, "forget-bank-card");
            var response = forgetBankCardTask.Result;
            if (response == null)
            {
                throw new LpNoResponseException();
            }

            var forgetBankCardResponse = new ForgetBankCardResponse(response);
            LpBackend.Instance.Frontend.HideLoadingIndicator();
            // InProgress counts as success, so the card disappears from the list before the server
            // reports completion.
            if (forgetBankCardResponse.Status == ForgetBankCardResponse.ForgetBankCardStatus.Succeeded
                || forgetBankCardResponse.Status == ForgetBankCardResponse.ForgetBankCardStatus.InProgress)
            {
                // Removal matches by equality with _card; if no entry matches, the list stays as
                // it was and only the screen refreshes.
                LpBackend.Instance.PaymentProcessingModel.BankCards.Remove(_card);
                LpBackend.Instance.Frontend.UpdateBankCardsListScreen();
            }
            else
            {
                ApplicationMessage.CreateOkMessage(MessageLogicType.ForgetBankCardFailed, forgetBankCardResponse.Message);
            }
        }
    }
}
