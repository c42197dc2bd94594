using System.Xml.Linq;

namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Ответ сервера: разбирает XML и вызывает Parse() наследника.
    /// </summary>
    public abstract class Response
    {
        protected XElement RootElement { get; private set; }

        protected Response(string responseString)
        {
            RootElement = XElement.Parse(responseString);
            Parse();
        }

        public abstract void Parse();
    }
}
