/*
 * Holds whether the phone is confirmed, in a public mutable field that the data contract saves.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class PhoneConfirmation
    {
        [DataMember] public bool IsConfirmed;

        public PhoneConfirmation(bool isConfirmed)
        {
            IsConfirmed = isConfirmed;
        }
    }
}
