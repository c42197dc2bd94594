/*
 * Lists four card kinds, implicitly numbered 0 to 3 in declaration order.
 */
namespace BackendLibrary.Backend.ModelFolder.Cards
{
    public enum MenuCardType
    {
        MenuItem,
        Coupon,
        Offer,
        ShowCouponCard
    }
}
