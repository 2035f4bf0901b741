/*
 * News item for the API. Body is flagged as HTML through DataType, and CreatedTime is already a
 * string.
 */
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.News
{
    public class NewsApiViewModel
    {
        public int Id { get; set; }

        [Required]
        public string Name { get; set; }

        [Required]
        public string Href { get; set; }

        [Required]
        public string FeatureImage { get; set; }

        [DataType(DataType.Html)]
        public string Body { get; set; }

        public string CreatedTime { get; set; }
    }
}
