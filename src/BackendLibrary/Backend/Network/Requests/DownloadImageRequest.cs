using System;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.Network.Requests
{
    /// <summary>
    /// GET: к адресу сервера картинок дописывается "/{ImageUrl}?width=…&amp;height=…" - картинка в размере, в котором ее показывает платформа.
    /// </summary>
    public class DownloadImageRequest : Request
    {
        private readonly LPImage _image;

        public DownloadImageRequest(LPImage image)
            : base("download-image")
        {
            _image = image;
        }

        public override void Generate()
        {
            Result = "/" + Uri.EscapeDataString(_image.ImageUrl) + "?width=" + _image.Size.Width + "&height=" + _image.Size.Height;
        }
    }
}
