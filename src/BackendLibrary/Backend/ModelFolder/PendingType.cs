/*
 * Four pending kinds, with underlying values 0 to 3 in declaration order.
 */
namespace BackendLibrary.Backend.ModelFolder
{
    public enum PendingType
    {
        BonusCard,
        DiscountCard,
        PayWithPointsCard,
        Present
    }
}
