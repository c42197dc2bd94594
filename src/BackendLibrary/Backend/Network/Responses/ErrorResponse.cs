using System;
using BackendLibrary.Backend.ModelFolder;
using BackendLibrary.Backend.Network.ResponseParser;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Ошибка от сервера: &lt;response type="error" error-type="force-update" update-version="…" update-build="…"
    /// update-url="…"/&gt;; error-type - ErrorType через дефис (bad-request, not-registered, …).
    /// </summary>
    public class ErrorResponse : Response
    {
        public ErrorType ErrorType { get; private set; }

        /// <summary>
        /// Обновление, которое надо установить; только для ErrorType.ForceUpdate.
        /// </summary>
        public UpdateInfo UpdateInfo { get; private set; }

        public ErrorResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
            ErrorType errorType;
            ErrorType = Enum.TryParse(RootElement.GetAttributeValue("error-type")?.Replace("-", ""), true, out errorType)
                ? errorType
                : ErrorType.Default;
            if (ErrorType == ErrorType.ForceUpdate)
            {
                UpdateInfo = new UpdateInfo(UpdateType.Force, RootElement.GetAttributeValue("update-version"),
                    Convert.ToInt32(RootElement.GetAttributeValue("update-build")), RootElement.GetAttributeValue("update-url"));
            }
        }
    }
}
