namespace RalroVan.Domain.Entities.Discounts
{
    public enum DiscountType
    {
        تخفیف_سفارش
    }

    /// <summary>
    /// نقدی takes Price off the total; درصدی takes Price percent of it.
    /// </summary>
    public enum DiscountPriceType
    {
        نقدی,
        درصدی
    }
}
