/*
 * Shapes one ad for a carousel card, with the doc and def types already held as strings.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Media;
using System;

namespace RalroVan.Domain.ViewModels.Ad
{
    public class AdCarouselItemViewModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
        public string City { get; set; }
        public long Price { get; set; }
        public long Operation { get; set; }
        public string? DocType { get; set; }
        public string? DefType { get; set; }
        public string CategoryName { get; set; }
        public bool IsInstant { get; set; }
        public DateTime? LAdderTime { get; set; }
        public AdType AdType { get; set; }
        public string? Link { get; set; }
        /// <summary>
        /// A string property named DateTime. The type name in LAdderTime still resolves to
        /// System.DateTime, because type positions look up only types.
        /// </summary>
        public string? DateTime { get; set; }

    }
}
