namespace RalroVan.Domain.ViewModels.Ad
{
    /// <summary>
    /// Ads sort by the first five; the shop by Newest, Oldest and the last four.
    /// </summary>
    public enum SortType
    {
        Newest,
        Oldest,
        PriceHighToLow,
        PriceLowToHigh,
        Instant,
        NewestToOldest,
        OldestToNewest,
        MostExpensive,
        Cheapest
    }
}
