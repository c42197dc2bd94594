namespace Frontend.Helpers
{
    public static class Consts
    {
        /// <summary>
        /// What the image bytes shown in an ImageView are: a picture or a QR code.
        /// </summary>
        public enum ImageTypesToLoad
        {
            ImageView,
            QRcode
        }
    }
}
