/*
 * Coupon holding a list of questions, the text of its submit button and the text shown while the
 * form is processed.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Questions;

namespace BackendLibrary.Backend.ModelFolder.Cards.Coupons
{
    [System.Serializable]
    [DataContract]
    public class FormCard : Coupon
    {
        /// <summary>
        /// The field is read-only but the list is not; it is stored as given, with no copy and no
        /// null check.
        /// </summary>
        [DataMember]
        public readonly List<Question> FormQuestions;

        [DataMember]
        public readonly string SubmitButtonText;

        [DataMember]
        public readonly string FormProcessingText;

        public FormCard(int id, long version, string previewText, long priority, int sectionId, string imageUrl,
            List<Question> formQuestions, string submitButtonText, string formProcessingText)
            : base(id, version, previewText, null, null, priority, sectionId, imageUrl)
        {
            FormQuestions = formQuestions;
            SubmitButtonText = submitButtonText;
            FormProcessingText = formProcessingText;
        }
    }
}
