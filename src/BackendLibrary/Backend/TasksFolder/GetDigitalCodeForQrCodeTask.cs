namespace BackendLibrary.Backend.TasksFolder
{
    using Backend.EngineFolder;
    using Backend.EngineFolder.Network;
    using Backend.ModelFolder.Cards.LoyaltyCards;
    using Backend.Network.Requests;
    using Backend.Network.Responses;
    using Backend.Utils.Messages;
    using Exceptions;
    using LogFolder;
    using i18n = BackendLibrary.Utils.i18n.I18N;

    /// <summary>
    /// Получает цифровой код по qr-код, отданному платежной системой для последующего использования при оплате в магазине
    /// по будущему протоколу. После успешного получения пробует открыть ссылку на внешнем приложении, в состав который
    /// входит цифровой код.
    /// </summary>
    public class GetDigitalCodeForQrCodeTask : Task
    {
        private readonly string _qrString;
        private readonly LoyaltyCard _card;

        /// <summary>
        /// Получает цифровой код по qr-код, отданному платежной системой для последующего использования при оплате в магазине
        /// по будущему протоколу. После успешного получения пробует открыть ссылку на внешнем приложении, в состав который
        /// входит цифровой код.
        /// </summary>
        public GetDigitalCodeForQrCodeTask(string qrString, LoyaltyCard card) : base(string.Empty, false)
        {
            _qrString = qrString;
            _card = card;
        }

        /// <summary>
        /// An empty request throws before the loading indicator is hidden. Later network or parse
        /// errors are swallowed and shown as the "function unavailable" message.
        /// </summary>
        public override void ExecuteTask()
        {
            HintsCenter.IsShowingHintNow = false;
            var request = new GetDigitalCodeForQrCodeRequest(_qrString);
            var requestString = request.GenerateRequestAndCatchExceptions();
            if (string.IsNullOrWhiteSpace(requestString))
            {
                throw new LpEmptyRequestException();
            }

            // This stays null when the send or the parse fails, so the type check below takes the
            // error branch.
            Response response = null;
            try
            {
                string responseString = ServerRequester.SendPostRequest(
                    requestString,
                    "get-digital-code-for-qrcode",
                    1).Result;
                if (string.IsNullOrWhiteSpace(responseString))
                {
                    throw new LpNoResponseException();
                }

                response = new GetDigitalCodeForQrCodeResponse(responseString);
            }
            catch
            {
                // Ничего не делаем. Ошибка обработается далее.
            }

            // Both branches hide the loading indicator before showing anything.
            if (!(response is GetDigitalCodeForQrCodeResponse))
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                ApplicationMessage.CreateOkMessage(MessageLogicType.SorryFunctionUnvailable, i18n.SORRY_FUNCTION_UNVAILABLE, null);
            }
            else
            {
                LpBackend.Instance.Frontend.HideLoadingIndicator();
                // The code is stored on the card for the current QR string and shown to the user.
                _card.DigitalCodeForCurrentQrCode = (response as GetDigitalCodeForQrCodeResponse).Code;
                LpBackend.Instance.Frontend.ShowDigitalLoyaltyCardCode((response as GetDigitalCodeForQrCodeResponse).Code);
            }
        }
    }
}
