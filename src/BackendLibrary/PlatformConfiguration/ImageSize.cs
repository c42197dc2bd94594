using System;
using System.Runtime.Serialization;

namespace BackendLibrary.PlatformConfiguration
{
    /// <summary>
    /// Размер картинки в пикселях, в котором платформа ее показывает.
    /// </summary>
    [Serializable]
    [DataContract]
    public class ImageSize
    {
        /// <summary>
        /// Width and height in pixels as the platform shows the image; readonly, so fixed once
        /// constructed.
        /// </summary>
        [DataMember]
        public readonly int Width;

        [DataMember]
        public readonly int Height;

        public ImageSize(int width, int height)
        {
            Width = width;
            Height = height;
        }
    }
}
