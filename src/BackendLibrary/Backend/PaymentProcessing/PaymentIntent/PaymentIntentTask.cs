/*
 * Runs one payment up to its next step. ExecuteTask turns the shared payment model into a
 * payment-intent request and posts it to the processing server. On a succeeded or in-progress
 * reply it stores the payment and order ids in the model. It then either schedules a status check
 * at once, or calls the card gateway and, going by its answer, schedules the status check, shows
 * an error or opens the returned page. Every error hides the loading indicator and shows a
 * message; gateway failures also clear the shared model and send an analytics event.
 */
using System;
using System.Threading.Tasks;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.Requests;
using BackendLibrary.Backend.Network.Responses;
using BackendLibrary.Backend.PaymentProcessing.GetPaymentStatus;
using BackendLibrary.Backend.PaymentProcessing.Internal;
using BackendLibrary.Backend.Utils.Messages;
using BackendLibrary.LogFolder;
using System.Xml.Serialization;
using BackendLibrary.Backend.Exceptions;
using BackendLibrary.Backend.TasksFolder;
using BackendLibrary.Utils.i18n;

namespace BackendLibrary.Backend.PaymentProcessing.PaymentIntent
{
    public class PaymentIntentTask : BackendLibrary.Backend.TasksFolder.Task, IPaymentProcessingTask
    {
        /// <summary>
        /// Leaves cvv, pan and name null and asks to remember the card; the known-card-without-3DS
        /// path is the only payment path that reads none of these fields.
        /// </summary>
        public PaymentIntentTask(BankCard card)
            : this(card, null)
        {
        }

        /// <summary>
        /// For a saved card: the typed card fields stay null, month and year stay 0, and
        /// needToRememberCard is true.
        /// </summary>
        public PaymentIntentTask(BankCard card, string cvv)
            : this(card, cvv, null, null, 0, 0, true)
        {
            
        }

        public PaymentIntentTask(BankCard card, string cvv, string pan, string name, int month, int year, bool needToRememberCard)
            : base("PaymentIntentTask", false)
        {
            _card = card;
            _cvv = cvv;
            _pan = pan;
            _name = name;
            _month = month;
            _year = year;
            _needToRememberCard = needToRememberCard;

            // Type and amount are copied from the shared model now, so later changes to the model
            // do not reach this task; the model must already be set when the task is constructed.
            _type = Engine.Instance.PaymentProcessingModel.Type;
            _purchaseAmount = Engine.Instance.PaymentProcessingModel.Amount;
        }

        public override void ExecuteTask()
        {
            PaymentIntentRequest request = new PaymentIntentRequest
            {
                ClientLogin = Engine.Instance.Model.ClientId,
                PublicClientId = Engine.Instance.Model.PublicId,
                PurchaseAmount = _purchaseAmount,
            };

            // Without a card, BankCardId stays 0, which Generate treats as no card.
            if (_card != null)
            {
                request.BankCardId = _card.BankCardId;
            }

            // The payment type decides the handler string and, for two types, the handler data
            // read from the shared model; PublicUtilities also needs the model's Bill to be set.
            switch (_type)
            {
                case PaymentProcessType.VeraRegister:
                    request.HandlerType = "VERA_REGISTER";
                    break;
                case PaymentProcessType.Donation:
                    request.HandlerType = "DONATION";
                    break;
                case PaymentProcessType.BuyCertificate:
                    request.HandlerType = "BUY_CERTIFICATE";
                    request.Handler = new GiftCertificateHandler
                    {
                        CertificateId = Engine.Instance.PaymentProcessingModel.CertificateId,
                        CertificateImageId = Engine.Instance.PaymentProcessingModel.CertificateImageId,
                        CertificateEmail = Engine.Instance.PaymentProcessingModel.Email
                    };
                    break;
                case PaymentProcessType.PublicUtilities:
                    request.HandlerType = "PUBLIC_UTILITIES";
                    request.Handler = new PublicUtilitiesHandler
                    {
                        PersonalAccount = Engine.Instance.PaymentProcessingModel.Bill.BillNumber,
                        PurchaseAmount = _purchaseAmount
                    };
                    break;
                // A type outside the four ends the task here with a server-error message, and no
                // request is sent.
                default:
                    LpLogger.LOG_E("Unsupported payment type");
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentProcessStatusCodeError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR);
                    return;
            }

            var serializedRequest = request.Generate();

            if (serializedRequest == null)
            {
                throw new LpNoResponseException();
            }

            // Result blocks this task's thread until the processing server answers; null, empty
            // and whitespace replies all count as a server failure below.
            string responseString = PPServerRequester.SendPostRequest(serializedRequest, "payment-intent").Result;

            if (string.IsNullOrWhiteSpace(responseString))
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentProcessStatusCodeError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR);
                return;
            }

            PaymentIntentResponse response = new PaymentIntentResponse(responseString);
            LpLogger.LOG_I($"Got {response.Status} from PPS");

            // Both succeeded and in-progress replies go on to payment; not-allowed and error
            // replies go to the else branch.
            if (response.Status == PaymentIntentResponse.PaymentIntentStatus.Succeeded ||
                response.Status == PaymentIntentResponse.PaymentIntentStatus.InProgress)
            {
                Engine.Instance.PaymentProcessingModel.PaymentId = response.PaymentId;
                Engine.Instance.PaymentProcessingModel.OrderId = response.OrderId;
                Engine.Instance.PaymentProcessingModel.PaymentId = response.PaymentId;

                // A saved card without 3DS needs no gateway call; the status check runs at once
                // and always asks to remember the card, whatever _needToRememberCard holds.
                if (_card != null && _card.KnownCard && !_card.Need3DS)
                {
                    LpLogger.LOG_I("Will pay with known card with no 3ds");
                    Engine.ScheduleTaskImmediately(new GetPaymentStatusTask(true));
                    return;
                }

                string resultFromB2P = null;
                // After the return above, two cases remain: no card or an unknown one, paid with
                // typed details, and a known card with 3DS, paid with its token. So resultFromB2P
                // is null below only when the gateway call itself returned null.
                if (_card == null || !_card.KnownCard)
                {
                    LpLogger.LOG_I("Will pay with unknown card");
                    // Spaces are stripped from the card number, e.g. "1234 5678" becomes
                    // "12345678", and a null name is sent as "CARDHOLDER".
                    resultFromB2P = B2PServerRequester.DoRequestWithUnknownCard(response.SectorId, response.OrderId, request.PurchaseAmount, response.CurrencyId, response.Signature, _cvv, _pan.Replace(" ", ""), _name ?? "CARDHOLDER", _month, _year).Result;
                }
                else if (_card.Need3DS)
                {
                    LpLogger.LOG_I("Will pay with known card with 3ds");
                    resultFromB2P = B2PServerRequester.DoRequestWith3DSCard(response.SectorId, response.OrderId, request.PurchaseAmount, response.CurrencyId, response.Signature, _cvv, _card.Token).Result;
                }

                if (resultFromB2P == null)
                {
                    LpLogger.LOG_W("Got null result from B2P server:");
                    LpBackend.Instance.Frontend.HideLoadingIndicator();
                    ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentProcessNetworkError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR, delegate { LpBackend.Instance.Frontend.NavigateBack(); });
                    // The shared model is cleared here, so a new one must be set before another
                    // payment task is constructed.
                    Engine.Instance.PaymentProcessingModel = null;
                    
                    Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("Got null result from B2P server");

                    return;
                }

                // The result is compared with the two sentinel constants; any other non-null text
                // is page content from a 200 reply, which the frontend opens as a web page.
                switch (resultFromB2P)
                {
                    case B2PServerRequester.SuccessString:
                        LpLogger.LOG_I("Got result from B2P server: OK");
                        Engine.ScheduleTaskImmediately(new GetPaymentStatusTask(_needToRememberCard));
                        break;
                    case B2PServerRequester.ErrorStatusCode:
                        LpLogger.LOG_W("Got result from B2P server: ErrorStatusCode");
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentProcessStatusCodeError, I18N.PAYMENT_PROCESS_FAILED_SERVER_ERROR, delegate { LpBackend.Instance.Frontend.NavigateBack(); });
                        Engine.Instance.PaymentProcessingModel = null;

                        Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR("Got ErrorStatusCode result from B2P server");
                        break;
                    default:
                        LpLogger.LOG_I("Got result from B2P server: HTML to open");
                        LpBackend.Instance.Frontend.HideLoadingIndicator();
                        LpBackend.Instance.Frontend.OpenPaymentProcessingWebPage(resultFromB2P, _needToRememberCard);
                        break;
                }
            }
            else
            {
                // Unlike the gateway failure branches, this branch leaves the shared model in
                // place.
                Engine.Instance.Analytics.GoogleAnalytics.PAYMENT_PROCESSING_ON_ERROR($"PaymentIntentResponse: {response.Status}");
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.PaymentIntentStatusError, response.Message);
            }
        }

        /// <summary>
        /// All of these are captured at construction and are readonly, so they never change
        /// afterwards.
        /// </summary>
        private readonly BankCard _card;
        private readonly PaymentProcessType _type;
        private readonly decimal _purchaseAmount;
        private readonly string _cvv;
        private readonly string _pan;
        private readonly string _name;
        private readonly int _month;
        private readonly int _year;
        private readonly bool _needToRememberCard;

        /// <summary>
        /// Values of the shared model's Type; ExecuteTask maps each one to the handler-type string
        /// the request sends.
        /// </summary>
        public enum PaymentProcessType
        {
            VeraRegister,
            Donation,
            BuyCertificate,
            PublicUtilities
        }
    }
}
