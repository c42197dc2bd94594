/*
 * Serializable label and phone number pair, used as an entry in a list of call buttons.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class CallButton
    {
        [DataMember]
        public string Text { get; set; }

        [DataMember]
        public string Phone { get; set; }
    }
}
