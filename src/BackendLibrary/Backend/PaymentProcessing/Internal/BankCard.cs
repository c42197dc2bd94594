/*
 * Holds one card: its id, mask and payment token, plus the KnownCard and Need3DS flags that the
 * payment-intent task uses to choose how to pay.
 */
namespace BackendLibrary.Backend.PaymentProcessing.Internal
{
    public class BankCard
    {
        public BankCard(int bankCardId, string cardMask, string token, bool need3Ds, bool knownCard)
        {
            KnownCard = knownCard;
            BankCardId = bankCardId;
            CardMask = cardMask;
            Token = token;
            Need3DS = need3Ds;
        }

        public int BankCardId { get; set; }
        public string CardMask { get; set; }
        public string Token { get; set; }
        public bool Need3DS { get; set; }
        public bool KnownCard { get; set; }
    }
}
