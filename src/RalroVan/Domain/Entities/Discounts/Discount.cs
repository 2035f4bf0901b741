/*
 * A discount code with an amount in Price, a MinPrice threshold and two type enums; new discounts
 * start active with Count set to 1.
 */
namespace RalroVan.Domain.Entities.Discounts
{
    public class Discount
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public DiscountType DiscountType { get; set; }
        public DiscountPriceType DiscountPriceType { get; set; }
        public long Price { get; set; }
        public string Code { get; set; }
        public long MinPrice { get; set; }
        public bool IsActive { get; set; } = true;
        public int Count { get; set; } = 1;
    }
}
