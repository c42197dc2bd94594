/*
 * Gives the nested payment cards adapter its owning screen. The base gets null.
 */
namespace Frontend.Activities.Billing
{
    public partial class CardsPaymentActivity
    {
        private partial class PaymentCardsAdapter
        {
            public PaymentCardsAdapter(CardsPaymentActivity paymentActivity) : base(null)
            {
                _paymentActivity = paymentActivity;
            }
        }
    }
}
