/*
 * News item with a required name, link and feature image plus an HTML body; CreatedTime defaults
 * to local DateTime.Now when the object is constructed.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.Newses
{
    public class News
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

        public DateTime CreatedTime { get; set; } = DateTime.Now;
    }
}
