namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Text and link that the user shares to a social network.
    /// </summary>
    public class SocialMessage
    {
        /// <summary>
        /// Text shared together with Link. Nothing here sets or checks either value.
        /// </summary>
        public string Message { get; set; }
        public string Link { get; set; }
    }
}
