/*
 * Carries the search filters for the ad listing API. The range bounds are nullable, so an omitted
 * bound stays null rather than becoming 0.
 */
using RalroVan.Domain.Entities.Cars;

namespace RalroVan.Domain.ViewModels.Ad
{
    public class AdApiQueryParam
    {
        public string Query { get; set; }
        /// <summary>
        /// Defaults to 2 when the caller sends no category.
        /// </summary>
        public int CategoryId { get; set; } = 2;
        public string CityId { get; set; }
        public long? MinPrice { get; set; }
        public long? MaxPrice { get; set; }
        public int? ModelId { get; set; }
        public int? MinOperation { get; set; }
        public int? MaxOperation { get; set; }
        public string? ModelTypes { get; set; }
        public string? Models { get; set; }
        public string? BodyType { get; set; }
        public int? BrandId { get; set; }
        public int? MinYear { get; set; }
        public int? MaxYear { get; set; }
        public string? Colors { get; set; }
        /// <summary>
        /// Sort has no initializer, so when it is omitted it takes the enum's zero value; Page
        /// starts at 1.
        /// </summary>
        public SortType Sort { get; set; }
        public Entities.Cars.DefType DefType { get; set; } = Entities.Cars.DefType.NoMatter;
        public int Page { get; set; } = 1;
    }
}
