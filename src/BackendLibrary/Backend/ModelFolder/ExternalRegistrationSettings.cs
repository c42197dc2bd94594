/*
 * Serializable texts and options for an external registration flow. It covers the header and
 * prompts for entering a phone number and registration data, a checkbox and agreement link, the
 * messages and call buttons shown when no external account is found, and an authorization flag.
 * Every member is a settable property with no logic.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class ExternalRegistrationSettings
    {
        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string EnterPhoneText { get; set; }

        [DataMember]
        public string EulaLink { get; set; }

        [DataMember]
        public string CheckboxText { get; set; }

        [DataMember]
        public string EnterRegistrationDataText { get; set; }

        [DataMember]
        public string ExternalAccountNotFoundHeader { get; set; }

        [DataMember]
        public string ExternalAccountNotFoundMessage { get; set; }

        /// <summary>
        /// Buttons offered with the account-not-found message, each a label and a phone number.
        /// </summary>
        [DataMember]
        public List<CallButton> ExternalAccountCallButtonsList { get; set; }

        [DataMember]
        public bool UserAuthorized { get; set; }

        [DataMember]
        public string PhoneInfoMessageText { get; set; }

        [DataMember]
        public string YourPhoneText { get; set; }

        [DataMember]
        public string YourNameText { get; set; }

        [DataMember]
        public string YourSurnameText { get; set; }

        [DataMember]
        public string HintErrorText { get; set; }
    }
}
