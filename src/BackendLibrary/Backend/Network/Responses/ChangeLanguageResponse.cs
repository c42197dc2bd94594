namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// &lt;response type="change-language"/&gt;: сервер принял язык, данных в ответе нет.
    /// </summary>
    public class ChangeLanguageResponse : Response
    {
        public ChangeLanguageResponse(string responseString)
            : base(responseString)
        {
        }

        public override void Parse()
        {
        }
    }
}
