/*
 * Immutable feedback entry for a client coupon: type, coupon id, text, a grade from 1 to 5 and the
 * creation time in milliseconds from server UTC time.
 */
using System;
using System.Runtime.Serialization;
using BackendLibrary.Backend.EngineFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class FeedbackRecord
    {
        [DataMember] public readonly FeedbackType Type;

        [DataMember] public readonly int Ccid;

        [DataMember] public readonly string Text;

        [DataMember] public readonly int Grade;

        [DataMember] public readonly long Timestamp;

        public FeedbackRecord(int ccid, string text, int grade, FeedbackType feedbackType)
        {
            // Grades outside 1..5, such as 0 or 6, throw ArgumentException before any field or the
            // timestamp is set.
            if (1 <= grade && grade <= 5)
            {
                Type = feedbackType;
                Ccid = ccid;
                Text = text;
                Grade = grade;
            }
            else
            {
                throw new ArgumentException("Invalid grade "+grade+". Must be between 1 and 5");
            }
            Timestamp = LpDateTime.DateTimeTotalMillis(LpDateTime.ServerUtcNow);
        }

        /// <summary>
        /// Read-only alias of Ccid.
        /// </summary>
        public int ClientCouponId
        {
            get { return Ccid; }
        }
    }
}
