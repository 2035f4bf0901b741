/*
 * Query-string filters for the shop listing, and a category summary with its product count.
 */
using RalroVan.Domain.ViewModels.Ad;

namespace Galrerix.Domain.ViewModels.ShopViewModel
{
    /// <summary>
    /// Shop filters; zero leaves a bound or id out.
    /// </summary>
    public class ProductFilterRequest
    {
        /// <summary>
        /// Nullable, so no text search is applied when it is absent.
        /// </summary>
        public string? Query { get; set; }
        public long MinPrice { get; set; }
        public long MaxPrice { get; set; }
        public int CategoryId { get; set; }
        public int CarTypeId { get; set; }
        public SortType SortType { get; set; }
        /// <summary>
        /// Page defaults to 1 when the request gives none.
        /// </summary>
        public int Page { get; set; } = 1;
    }

    public class CategoryApiModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public string BannerImage { get; set; }
        public int Count { get; set; }
    }
}
