/*
 * Serializable settings for an external integration: a server URL plus the registration and SMS
 * validation settings groups, each null until set.
 */
using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class ExternalIntegration
    {
        [DataMember]
        public String ServerUrl { get; set; }

        [DataMember]
        public ExternalRegistrationSettings ExternalRegistrationSettings { get; set; }

        [DataMember]
        public ExternalSmsValidationSettings ExternalSmsValidationSettings { get; set; }
    }
}
