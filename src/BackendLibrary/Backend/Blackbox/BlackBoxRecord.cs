/*
 * A serializable text record stamped with the time of its construction.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Blackbox
{
    [Serializable]
    [DataContract]
    public class BlackBoxRecord
    {
        [DataMember]
        public long RecordTimestamp { get; set; }

        [DataMember]
        public string RecordContent { get; set; }

        public BlackBoxRecord(string recordContent)
        {
            // The timestamp is taken in milliseconds from the server-adjusted clock
            // (ServerUtcNow), not from local UtcNow.
            RecordTimestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
            RecordContent = recordContent;
        }
    }
}
