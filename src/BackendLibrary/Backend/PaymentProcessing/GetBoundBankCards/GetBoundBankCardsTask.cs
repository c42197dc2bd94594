/*
 * Loads the client's saved bank cards from the payment processing server, stores them in the
 * payment model, and opens the next step of the payment flow for the payment type and card count.
 * The request is posted synchronously, and the parsed list replaces
 * PaymentProcessingModel.BankCards wholesale. The loading indicator is hidden before any screen is
 * chosen. Any failure inside the try block, from a null reply to a parse or navigation exception,
 * ends in the same logged warning and network-error dialog.
 */
using System;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.PaymentProcessing.PaymentIntent;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.PaymentProcessing.GetBoundBankCards
{
    public class GetBoundBankCardsTask : TasksFolder.Task, IPaymentProcessingTask
    {
        /// <summary>
        /// Selects which set of follow-up screens opens once the cards are known.
        /// </summary>
        private readonly PaymentIntentTask.PaymentProcessType _paymentType;
        public GetBoundBankCardsTask(PaymentIntentTask.PaymentProcessType paymentType)
            : base("GetBoundBankCardsTask", false)
        {
            _paymentType = paymentType;
        }

        public override void ExecuteTask()
        {
            try
            {
                var request = new GetBoundBankCardsRequest();
                var requestString = request.Generate();

                Task<string> getBoundBankCardsTask = PPServerRequester.SendPostRequest(requestString, "get-bound-bank-cards");
                // .Result blocks until the POST finishes; a faulted request throws
                // AggregateException here, and the catch below handles it.
                var response = getBoundBankCardsTask.Result;
                if (response == null)
                {
                    throw new LpNoResponseException();
                }

                var responseObject = new GetBoundBankCardsResponse(response);
                // The previous list is discarded, not merged; ForgetBankCardTask later removes
                // cards from this same list.
                LpBackend.Instance.PaymentProcessingModel.BankCards = responseObject.BankCards;

                LpBackend.Instance.Frontend.HideLoadingIndicator();

                switch (_paymentType)
                {
                    case PaymentIntentTask.PaymentProcessType.PublicUtilities:
                        // Count is never negative, so <= 0 means an empty list. With no cards the
                        // card input screen opens for the bill total, one card gives the one-card
                        // screen, and two or more give the multiple-cards screen.
                        if (LpBackend.Instance.PaymentProcessingModel.BankCards.Count <= 0)
                        {
                            LpBackend.Instance.Frontend.ShowBankCardInputInformationScreen(LpBackend.Instance.PaymentProcessingModel.Bill.TotalPaymentPrice, true);
                        }
                        else if (LpBackend.Instance.PaymentProcessingModel.BankCards.Count == 1)
                        {
                            LpBackend.Instance.Frontend.ShowOneCardPaymentScreen(LpBackend.Instance.PaymentProcessingModel.BankCards[0], LpBackend.Instance.PaymentProcessingModel.Bill.TotalPaymentPrice);
                        }
                        else
                        {
                            LpBackend.Instance.Frontend.ShowMultipleCardsPaymentScreen(LpBackend.Instance.PaymentProcessingModel.BankCards, LpBackend.Instance.PaymentProcessingModel.Bill.TotalPaymentPrice);
                        }
                        break;
                    case PaymentIntentTask.PaymentProcessType.BuyCertificate:
                        // For certificate purchases the same 0 / 1 / many split leads instead to
                        // the other-card flow, a one-card confirmation message, or the card list
                        // screen.
                        if (LpBackend.Instance.PaymentProcessingModel.BankCards.Count <= 0)
                        {
                            LpBackend.Instance.OnClickedUseOtherBankCardForPayment();
                        }
                        else if (LpBackend.Instance.PaymentProcessingModel.BankCards.Count == 1)
                        {
                            ApplicationMessage.CreateOneCardPaymentMessage(LpBackend.Instance.PaymentProcessingModel.BankCards[0]);
                        }
                        else
                        {
                            LpBackend.Instance.Frontend.ShowBankCardsListScreen();
                        }
                        break;
                    // These two types only update the model and hide the indicator; this task
                    // opens no screen for them.
                    case PaymentIntentTask.PaymentProcessType.VeraRegister:
                        break;
                    case PaymentIntentTask.PaymentProcessType.Donation:
                        break;
                }
            }
            catch (Exception e)
            {
                // Catching Exception also covers the LpNoResponseException thrown above, so a
                // missing reply is reported as a server error rather than escaping the task.
                LpLogger.LOG_W("Cannot get bank cards from server", e);
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentProcessNetworkError, I18N.PAYMENT_ERROR_SERVER_ERROR);
            }
        }

    }
}
