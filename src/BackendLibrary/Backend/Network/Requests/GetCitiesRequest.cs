/*
 * Builds a get-cities request whose root element carries only the common attributes.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class GetCitiesRequest : Request
    {
        public GetCitiesRequest()
            : base("get-cities")
        {
        }

        public override void Generate()
        {
            StartRequest();
            EndRequest();
        }
    }
}
