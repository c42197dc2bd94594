using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder.Cards
{
    [Serializable]
    [DataContract]
    /// <summary>
    /// Information about contact to outlet: phone which can be call and phone with text which will be show in the app
    /// They must be different to avoid app nomination.
    /// </summary>
    public class Phone
    {
        [DataMember] public readonly string PhoneToCall;
        [DataMember] public readonly string PhoneToShow;
        public Phone(string phoneToCall, string phoneToShow)
        {
            PhoneToCall = phoneToCall;
            PhoneToShow = phoneToShow;
        }
    }
}
