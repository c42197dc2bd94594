/*
 * Builds a get-languages request with nothing but the common root attributes.
 */
namespace BackendLibrary.Backend.Network.Requests
{
    public class GetLanguagesRequest : Request
    {
        public GetLanguagesRequest()
            : base("get-languages")
        {
        }

        public override void Generate()
        {
            StartRequest();
            EndRequest();
        }
    }
}
