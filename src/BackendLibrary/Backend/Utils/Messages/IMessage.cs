/*
 * Declares contracts for messages that can be shown, plus two enums. IMessage supplies
 * ShowMessage, and each derived interface adds accessors for one kind of input: a selector string,
 * a check box state, a text field string, or a rating number on top of the text field. The
 * city-selection contract adds location detection and point-in-polygon testing over
 * DistrictPolygonPoint lists. MessageLogicType and MessageVisualType are plain enums whose values
 * are implicit zero-based positions.
 */
using System.Collections.Generic;
using BackendLibrary.Backend.ModelFolder.Internal;

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// All five message interfaces in this file derive from this one, so any of them can be handled
    /// as an IMessage and shown through ShowMessage.
    /// </summary>
    public interface IMessage
    {
        void ShowMessage();
    }
}

namespace BackendLibrary.Backend.Utils.Messages
{
    public interface IMessageSelectAnswer : IMessage
    {
        string GetSelectorAnswer();
    }
}

namespace BackendLibrary.Backend.Utils.Messages
{
    public interface IMessageWithCheckBox : IMessage
    {
        bool GetCheckBoxState();
    }
}

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Because this extends IMessageWithTextField, an implementer must supply GetTextFieldAnswer
    /// and ShowMessage as well as GetRatingNumber. Naming IMessage again in the base list adds no
    /// members, since it is already inherited through IMessageWithTextField.
    /// </summary>
    public interface IMessageWithStarsAndTextField : IMessageWithTextField, IMessage
    {
        int GetRatingNumber();
    }
}

namespace BackendLibrary.Backend.Utils.Messages
{
    public interface IMessageWithTextField : IMessage
    {
        string GetTextFieldAnswer();
    }
}

namespace BackendLibrary.Backend.Utils.Messages
{
    public interface ISmartSelectCityMessage : IMessage
    {
        bool CanAutoDetectLocation();
        void DetectLocation();
        /// <summary>
        /// The polygon arrives as a list of points, and the coordinate to test comes as separate
        /// latitude and longitude values rather than as a point.
        /// </summary>
        bool IsLocationInPolygon(List<DistrictPolygonPoint> districtPolygonPoints, double latitude, double longitude);
        void UpdateAutoDetectionCityText(string name);
        void ShowFullDistrictsList(string text);
        /// <summary>
        /// This interface does not derive from IMessageSelectAnswer, so its answer is read here
        /// through GetSelectedAnswer, not through GetSelectorAnswer.
        /// </summary>
        string GetSelectedAnswer();
    }
}

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Each value is its zero-based position: Debug is 0 and AskAboutNativeAppAndroid is 1.
    /// Inserting or reordering a member renumbers every member after it, so a new member keeps the
    /// existing ids unchanged only when it is appended after RegistrationReject.
    /// </summary>
    public enum MessageLogicType
    {
        // Do not change ids
        Debug,
        AskAboutNativeAppAndroid,
        AskAboutPromoCode,
        PleaseEnterPromoCode,
        WrongPromoCode,
        DeviceLowSpace,
        CafeInternetDetectFirstLaunch,
        CafeInternetDetectCommonLaunch,
        ServerTextOnly,
        ServerTextWithPoints,
        ServerTextWithCard,
        ServerOpenUrl,
        ServerMakeCall,
        ServerPointsOnly,
        ForceUpdate,
        PoliteUpdate,
        CheckConnectionSettings,
        SmsDonation,
        SmsDonationWrongPrice,
        ServiceUnavaliableCommonLaunch,
        ServiceUnavaliableFirstLaunch,
        PleaseRestartApplication,
        AllValidationCodesFailedUp,
        RedeemPresent,
        RedeemRemotePresent,
        RedeemPresentSuccess,
        LeavePresentValidationScreen,
        SelectLanguage,
        SelectCity,
        SelectDeliveryType,
        ProceedPayWithPoints,
        AskToRateApplicationOnMarket,
        LeaveFeedbackAfterBonusCardValidation,
        NoInternetCommonLaunch,
        NoInternetFirstLaunch,
        SorryFunctionUnvailable,
        DeliveryCheckoutResult,
        DeliveryCheckoutNotCompleted,
        CheckPromoCodeRetry,
        CheckPromoCodeRejected,
        InviteFriendWallPostSuccess,
        InviteFriendWallPostFail,
        InviteFriendMessageTooLong,
        AcceptEulaToContinue,
        EnterCorrectAnswersForQuestions,
        NotEnoughPointsForPresent,
        CantUseStartPresentReason,
        InternetRequiredToContinue,
        JoinFacebookGroupSuccess,
        JoinVkontakteGroupSuccess,
        JoinTripadvisorSuccess,
        BonusCardRemoteValidation,
        NoAnyPointsToPay,
        NotEnoughPointsToPay,
        ValidationWrongPriceEntered,
        CallToTechsupport,
        FirstLaunchFailedUp,
        TeaspoonRedeemPresent,
        TeaspoonYourPresents,
        ConfirmDeliveryOrder,
        DeliveryIsNotAvailable,
        DeliveryUnavailableMinimalOrder,
        DeliveryUnavailableWorkingHours,
        DeliveryUnvailableZipCode,
        RestoreAccountAccepted,
        UnvailableFunctionIOS5,
        TeaspoonRedeemPresentOneMore,
        SubmitFormResult,
        PhoneConfirmationTechsupport,
        OnlineTechsupportError,
        PhoneConfirmationPhoneExists,
        WrongPhoneConfirmationSmsCode,
        AskRestorePointsAtFirstInstall,
        LikeFacebookFailedInstallApp,
        DeleteBankCard,
        Need3DS,
        ForgetBankCardFailed,
        PaymentProcessStatusCodeError,
        PaymentProcessNetworkError,
        PaymentIntentStatusSucceeded,
        PaymentIntentStatusError,
        CVVHint,
        OneCardForPayment,
        OldSelectCity,
        PersonalQuestionCombobox,
        ExternalRegistrationPhoneNotFound,
        ExternalRegistrationTechsupport,
        ExternalRegistrationInfo,
        WrongSmsCode,
        RegistrationReject
    }
}

namespace BackendLibrary.Backend.Utils.Messages
{
    /// <summary>
    /// Values follow declaration order from BadgePoints 0 to SmartSelectDistrictMessage 6, so
    /// reordering changes their numbers.
    /// </summary>
    public enum MessageVisualType
    {
        BadgePoints,
        PlainTextMessage,
        MessageWithTextField,
        MessageWithSelection,
        MessageWithCheckBox,
        MessageWithStarsAndTextField,
        SmartSelectDistrictMessage
    }
}
