/*
 * Flattened product data for listing and detail pages, carrying both the category entities and
 * their ids. ProductCategory comes from RalroVan's Shop namespace and ProductCarCategory from
 * Galrerix's, which is why both usings are needed.
 */
using RalroVan.Domain.Entities.Shop;
using Galrerix.Domain.Entities.Shop;

namespace Galrerix.Domain.ViewModels.ShopViewModel
{
    /// <summary>
    /// A product row with its first image; Max is the stock a buyer may order up to.
    /// </summary>
    public class ProductViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public DateTime CreateDate { get; set; }
        public long Price { get; set; }
        public long OffPrice { get; set; }
        /// <summary>
        /// A separate price that the seller forms set, apart from Price and OffPrice.
        /// </summary>
        public long CooperationPrice { get; set; }
        public int Count { get; set; }
        public int Max { get; set; }
        public int LimitOrder { get; set; }
        public bool Status { get; set; }
        public string Image { get; set; }
        public ProductCategory ProductCategory { get; set; }
        public int ProductCategoryId { get; set; }
        public ProductCarCategory ProductCarCategory { get; set; }
        public int ProductCarCategoryId { get; set; }
    }
}
