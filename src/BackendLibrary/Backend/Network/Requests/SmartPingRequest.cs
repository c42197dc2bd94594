using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// GET: к адресу …/PhoneServer дописывается "/ping?partner-id=…"; сервер отвечает true или false.
    /// </summary>
    public class SmartPingRequest : Request
    {
        public SmartPingRequest()
            : base("ping")
        {
        }

        public override void Generate()
        {
            Result = "/ping?partner-id=" + Engine.Instance.PersistenceFields.PartnerId;
        }
    }
}
