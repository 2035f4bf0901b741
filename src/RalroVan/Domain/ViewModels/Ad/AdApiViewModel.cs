/*
 * Flattens an ad for API responses. The related category, city and model come through as display
 * strings, while the status fields keep their enum types.
 */
using RalroVan.Domain.Entities.Ads;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.Ad
{
    public class AdApiViewModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int operation { get; set; }
        /// <summary>
        /// FeatureImage and Image are kept as separate strings; this type does not relate them.
        /// </summary>
        public string FeatureImage { get; set; }
        public AdType AdType { get; set; }
        public AdStatus AdStatus { get; set; }
        public DateTime CreatedTime { get; set; }
        public string? Problem { get; set; }
        public long Price { get; set; }
        public string Category { get; set; }
        public DocStatus DocStatus { get; set; }
        public string Image { get; set; }
        public string City { get; set; }
        public string ModelName { get; set; }
        public bool IsInstant { get; set; }
    }
}
