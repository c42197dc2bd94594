/*
 * Answer kinds for the market rating prompt; Later is the only one.
 */
namespace BackendLibrary.Backend.Utils.Messages
{
    public enum RateAppOnMarketAnswerType
    {
        Later
    }
}
