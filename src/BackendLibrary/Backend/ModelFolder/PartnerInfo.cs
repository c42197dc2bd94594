/*
 * Partner settings received from the server: app name and links, currency format and phone prefix,
 * contacts, personal-info questions, hints, integration settings, texts for digital codes and
 * feedback, and eight weights. The constructor assigns every argument as given, with no checks,
 * and keeps the same list objects the caller passed. Every field except InfoScreenImage is
 * readonly, so a changed setting needs a new PartnerInfo.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using BackendLibrary.Backend.ModelFolder.Cards;
using BackendLibrary.Backend.ModelFolder.Internal;
using BackendLibrary.Backend.ModelFolder.Questions;
using BackendLibrary.UtilsFolder;

namespace BackendLibrary.Backend.ModelFolder
{
    [Serializable]
    [DataContract]
    public class PartnerInfo
    {
        [DataMember] public readonly long Version;
        [DataMember] public readonly string ApplicationName;
        [DataMember] public readonly string UrlToMarket;
        [DataMember] public readonly string ImageUrl;
        [DataMember] public readonly string CurrencyFormat;
        [DataMember] public readonly string PhonePrefix;
        [DataMember] public readonly Phone PartnerPhone;
        [DataMember] public readonly Site PartnerSite;
        [DataMember] public readonly List<PartnerContact> PartnerContacts;
        /// <summary>
        /// Menu.ApplyAnswersFromModelQuestions copies EnteredAnswer from these into unanswered
        /// delivery and pick-up questions with the same Id. A null list copies nothing.
        /// </summary>
        [DataMember] public readonly List<Question> Questions;
        [DataMember] public readonly List<Hint> Hints;
        [DataMember] public readonly ExternalIntegration ExternalIntegration;
        [DataMember] public readonly string TextLeaveFeedbackAfterBonusCardValidation;
        [DataMember] public readonly string TextToShowWithDigitalCode;
        [DataMember] public readonly string DigitalCodeValidationHintText;
        /// <summary>
        /// The eight weights, from here down to PriorityWeight, are stored exactly as passed, and
        /// nothing in this class combines them.
        /// </summary>
        [DataMember] public readonly int ExpirationTimestampIsComingWeight;
        [DataMember] public readonly int HavingCtaButtonWeight;
        [DataMember] public readonly int CardWasUsedInMessageWeight;
        [DataMember] public readonly int ShownOnMainScreenCounterWeight;
        [DataMember] public readonly int WasOpenedWeight;
        [DataMember] public readonly int ActivityTimeIsComingWeight;
        [DataMember] public readonly int ActivityTimeIsNowWeight;
        [DataMember] public readonly int PriorityWeight;
        /// <summary>
        /// The constructor does not set it, so it is null until assigned. It is the only field that
        /// can change after construction.
        /// </summary>
        [DataMember] public LPImage InfoScreenImage;

        public PartnerInfo(long version, string applicationName, string urlToMarket, string imageUrl, string currencyFormat, string phonePrefix,
            Phone partnerPhone, Site partnerSite, List<PartnerContact> partnerContacts, List<Question> questions, List<Hint> hints,
            ExternalIntegration externalIntegration, string textLeaveFeedbackAfterBonusCardValidation, string textToShowWithDigitalCode,
            string digitalCodeValidationHintText, int expirationTimestampIsComingWeight, int havingCtaButtonWeight,
            int cardWasUsedInMessageWeight, int shownOnMainScreenCounterWeight, int wasOpenedWeight,
            int activityTimeIsComingWeight, int activityTimeIsNowWeight, int priorityWeight)
        {
            Version = version;
            ApplicationName = applicationName;
            UrlToMarket = urlToMarket;
            ImageUrl = imageUrl;
            CurrencyFormat = currencyFormat;
            PhonePrefix = phonePrefix;
            PartnerPhone = partnerPhone;
            PartnerSite = partnerSite;
            PartnerContacts = partnerContacts;
            Questions = questions;
            Hints = hints;
            ExternalIntegration = externalIntegration;
            TextLeaveFeedbackAfterBonusCardValidation = textLeaveFeedbackAfterBonusCardValidation;
            TextToShowWithDigitalCode = textToShowWithDigitalCode;
            DigitalCodeValidationHintText = digitalCodeValidationHintText;
            ExpirationTimestampIsComingWeight = expirationTimestampIsComingWeight;
            HavingCtaButtonWeight = havingCtaButtonWeight;
            CardWasUsedInMessageWeight = cardWasUsedInMessageWeight;
            ShownOnMainScreenCounterWeight = shownOnMainScreenCounterWeight;
            WasOpenedWeight = wasOpenedWeight;
            ActivityTimeIsComingWeight = activityTimeIsComingWeight;
            ActivityTimeIsNowWeight = activityTimeIsNowWeight;
            PriorityWeight = priorityWeight;
        }
    }
}
