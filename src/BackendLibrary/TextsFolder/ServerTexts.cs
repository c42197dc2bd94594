using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BackendLibrary.TextsFolder
{
    /// <summary>
    /// Тексты, которые видит пользователь, в версии, присланной сервером: ключ текста -> текст.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ServerTexts
    {
        [DataMember]
        public long Version { get; set; }

        [DataMember]
        public Dictionary<string, string> Texts { get; set; }

        public ServerTexts(long version, Dictionary<string, string> texts)
        {
            Version = version;
            Texts = texts;
        }
    }
}
