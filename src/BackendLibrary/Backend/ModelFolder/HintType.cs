/*
 * Lists the kinds of hint as enum values, numbered 0 to 6 in declaration order.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    public enum HintType
    {
        MainScreenBonusCard,
        MainScreenFirstPresent,
        MainScreenDoNotForgetBonusCard,
        PresentScreenPoints,
        PresentScreenHowToGetPresent,
        SumScreenHowToUseBonusCard,
        DigitalQrCodeButtonHint
    }
}
