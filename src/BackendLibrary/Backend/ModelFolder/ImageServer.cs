using System;
using System.Runtime.Serialization;

namespace BackendLibrary.Backend.ModelFolder
{
    /// <summary>
    /// Сервер картинок: к Url дописывается запрос DownloadImageRequest.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ImageServer
    {
        /// <summary>
        /// Set once in the constructor.
        /// </summary>
        [DataMember]
        public readonly string Url;

        public ImageServer(string url)
        {
            Url = url;
        }
    }
}
