/*
 * Serializable record of a postponed feedback request: the rating chosen so far, the ccid it
 * answers, its type and its text.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Feedback put off with "not now": shown on the main screen as a card with stars.
    /// </summary>
    [Serializable]
    [DataContract]
    public class FeedbackMessage
    {
        [DataMember] public int CurrentRating;
        [DataMember] public readonly int Ccid;
        [DataMember] public readonly FeedbackType Type;
        [DataMember] public readonly string Message;

        public FeedbackMessage(int currentRating, int ccid, FeedbackType type, string message)
        {
            CurrentRating = currentRating;
            Ccid = ccid;
            Type = type;
            Message = message;
        }

        /// <summary>
        /// Returns true until the model holds a feedback record with the same Ccid. Once a record
        /// with ccid 5 exists, a message with Ccid 5 returns false.
        /// </summary>
        public bool NeedToShow()
        {
            return !Engine.Instance.Model.FeedbackRecords.Any(record => record.Ccid == Ccid);
        }

        public void UpdateRating(int rating)
        {
            CurrentRating = rating;
        }
    }
}
