namespace BackendLibrary.Backend.Network.Responses
{
    /// <summary>
    /// Ответ сервера на Pending, отправленный при синхронизации: карта и время использования на клиенте.
    /// </summary>
    public class PendingResponse
    {
        /// <summary>
        /// The card and client timestamp show which Pending this answer belongs to.
        /// </summary>
        public readonly int CardId;
        public readonly long ClientTimeStamp;

        /// <summary>
        /// Почему сервер отклонил Pending; null, если принял.
        /// </summary>
        public readonly PendingRejectedReason? RejectedReason;

        /// <summary>
        /// All fields are readonly, so an answer cannot change after it is built.
        /// </summary>
        public PendingResponse(int cardId, long clientTimeStamp, PendingRejectedReason? rejectedReason)
        {
            CardId = cardId;
            ClientTimeStamp = clientTimeStamp;
            RejectedReason = rejectedReason;
        }
    }
}
