/*
 * Lists the kinds of order, numbered 0 to 5 in declared order.
 */
namespace RalroVan.Domain.Entities.Orders
{
    public enum OrderType
    {
        Ad,
        Instant,
        Ladder,
        BuyRequest,
        SellRequest,
        خرید_از_فروشگاه
    }
}
