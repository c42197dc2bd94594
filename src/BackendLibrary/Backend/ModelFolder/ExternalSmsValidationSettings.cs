/*
 * Serializable texts and limits for validating a phone by SMS code. It holds the screen texts, the
 * seconds to wait between retry requests, how many retries are allowed and the accepted code
 * length range. All members are plain settable properties; none of the limits is checked here.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class ExternalSmsValidationSettings
    {
        [DataMember]
        public string Header { get; set; }

        [DataMember]
        public string SmsInformationText { get; set; }

        [DataMember]
        public string SmsEnterCodePlaceholderText { get; set; }

        [DataMember]
        public int RetrySmsRequestTimeoutSeconds { get; set; }

        [DataMember]
        public int RetrySmsRequestMaxCount { get; set; }

        [DataMember]
        public int SmsCodeMinLength { get; set; }

        [DataMember]
        public int SmsCodeMaxLength { get; set; }

        [DataMember]
        public string SmsEnterCodeMaxRetriesReached { get; set; }

        [DataMember]
        public string SmsNotRecievedText { get; set; }

        [DataMember]
        public string SmsRetryButtonText { get; set; }
    }
}
