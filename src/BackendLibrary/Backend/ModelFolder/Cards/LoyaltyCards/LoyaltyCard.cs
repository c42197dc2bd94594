/*
 * Base for cards validated with one-time codes. ValidationInfos works as a stack: its front, index
 * 0, is where AddValidationInfo inserts and where GetLastValidationInfo and
 * RemoveLastValidationInfo read and remove.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.LogFolder;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder.Cards.LoyaltyCards
{
    [Serializable]
    [DataContract]
    [KnownType(typeof (ValidationInformation))]
    public abstract class LoyaltyCard : Card
    {
        [DataMember] public List<ValidationInformation> ValidationInfos = new List<ValidationInformation>();
		[DataMember] public readonly string TextToShowOnValidationScreen;

        /// <summary>
        /// Marked NonSerialized and has no DataMember, so it is not persisted; both Validate paths
        /// reset it to null.
        /// </summary>
        [NonSerialized]
		public string DigitalCodeForCurrentQrCode;

    	protected LoyaltyCard(int id, long version, string previewText,
            string textToShowOnValidationScreen, 
            int sectionId, int priority, string imageUrl)
            : base(id, version, previewText, sectionId, priority, imageUrl)
        {
            TextToShowOnValidationScreen = textToShowOnValidationScreen;
            // Built in the constructor after the base call, from this card and its image URL.
            PreviewImage = LPImage.CreateSpecialCardPreviewImage(this, imageUrl);
        }

        /// <summary>
        /// Returns index 0, the code added most recently. A null result on an empty list is how the
        /// Validate methods detect that the codes have run out.
        /// </summary>
        public ValidationInformation GetLastValidationInfo()
        {
            if (ValidationInfos.Count <= 0)
            {
                return null;
            }

            return ValidationInfos[0];
        }

        public ValidationInformation[] GetAllValidationInfos()
        {
            return ValidationInfos.ToArray();
        }

        /// <summary>
        /// Inserting at the front lets TeaspoonValidate put back a spent code so that it is the
        /// next one handed out.
        /// </summary>
        public void AddValidationInfo(ValidationInformation validationInformation)
        {
            ValidationInfos.Insert(0, validationInformation);
        }

        /// <summary>
        /// Logs and returns instead of throwing when there is nothing to remove.
        /// </summary>
        public void RemoveLastValidationInfo()
        {
            if (ValidationInfos == null || ValidationInfos.Count == 0)
            {
                LpLogger.LOG_E("Cant remove last validation info because no validation infos were found");
                return;
            }

            ValidationInfos.RemoveAt(0);
        }

        public int ValidationInfoCount()
        {
            return GetAllValidationInfos() == null ? 0 : ValidationInfos.Count;
        }

        public bool HasValidationCodes()
        {
            return ValidationInfos.Count > 0;
        }
    }
}
