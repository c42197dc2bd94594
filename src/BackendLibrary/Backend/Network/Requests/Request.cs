using System;
using System.Text;
using System.Xml;
using BackendLibrary.Backend.EngineFolder;
using BackendLibrary.LogFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// Запрос к серверу: Generate() пишет XML через StartRequest(), Writer и EndRequest()
    /// или (GET-запросы) сам задает Result - строку, которая дописывается к адресу.
    /// </summary>
    public abstract class Request
    {
        private readonly string _type;
        private StringBuilder _builder;

        protected XmlWriter Writer { get; private set; }

        protected string Result { get; set; }

        protected Request(string type)
        {
            _type = type;
        }

        public abstract void Generate();

        /// <summary>
        /// Открывает корневой элемент с общими атрибутами; элемент остается открытым для атрибутов запроса.
        /// </summary>
        protected void StartRequest()
        {
            _builder = new StringBuilder();
            Writer = XmlWriter.Create(_builder, new XmlWriterSettings { OmitXmlDeclaration = true });
            Writer.WriteStartElement("request");
            Writer.WriteAttributeString("protocol-version", "9");
            Writer.WriteAttributeString("type", _type);
            Writer.WriteAttributeString("client-id", Engine.Instance.Model.ClientId);
            Writer.WriteAttributeString("current-client-timestamp", LpDateTime.DateTimeTotalMillis(LpDateTime.Now).ToString());
        }

        protected void EndRequest()
        {
            Writer.WriteEndElement();
            Writer.Dispose();
            Result = _builder.ToString();
        }

        /// <returns>Запрос или null, если его не удалось построить.</returns>
        public string GenerateRequestAndCatchExceptions()
        {
            try
            {
                Result = null;
                Generate();
                return Result;
            }
            catch (Exception ex)
            {
                LpLogger.LOG_E("Can't generate request " + _type, ex);
                return null;
            }
        }
    }
}
