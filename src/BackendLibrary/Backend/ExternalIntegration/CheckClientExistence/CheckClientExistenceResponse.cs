/*
 * Reads the check-client-existence reply into one flag. Found comes from the root's found
 * attribute via Convert.ToBoolean, so "true" or "False" parse, null gives false, and any other
 * text throws FormatException.
 */
using System;
using BackendLibrary.Backend.Network.ResponseParser;
using BackendLibrary.Backend.Network.Responses;

namespace BackendLibrary.Backend.ExternalIntegration.CheckClientExistence
{
    public class CheckClientExistenceResponse : Response
    {
        public CheckClientExistenceResponse(string responseString): base(responseString)
        { }

        public override void Parse()
        {
            Found = Convert.ToBoolean(RootElement.GetAttributeValueTag("found"));
        }

        public bool Found { get; set; }

    }
}
