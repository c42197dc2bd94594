/*
 * A serializable, readonly pair of an integer code and an expiration timestamp held as a long. The
 * constructor assigns both values.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Internal
{
    [Serializable]
    [DataContract]
    public class InviteFriendPromoCode
    {
        [DataMember] public readonly int Code;

        [DataMember] public readonly long ExpirationTimestamp;

        public InviteFriendPromoCode(int code, long expirationTimestamp)
        {
            Code = code;
            ExpirationTimestamp = expirationTimestamp;
        }
    }
}
