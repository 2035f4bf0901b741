/*
 * A named category that ads refer to through AdCategoryId.
 */
namespace RalroVan.Domain.Entities.Ads
{
    public class AdCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
