/*
 * Priced car entry tied to a model with an optional brand and variant; CarTypeName, BodyTypeName
 * and BodyTypeEnglish keep text beside the keys, so names can be shown without loading related
 * rows.
 */
using RalroVan.Domain.Entities.CarFilter;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalroVan.Domain.Entities.Cars
{
    public class Car
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public long Price { get; set; }
        public long CalcPrice { get; set; }
        public int Year { get; set; }
        public int MiladiYear { get; set; }

        /// <summary>
        /// ForeignKey names BrandId explicitly; the nullable int makes the brand optional, while
        /// ModelId below is non-nullable and so required.
        /// </summary>
        [ForeignKey("BrandId")]
        public Manufacturer Brand { get; set; }
        public int? BrandId { get; set; }
        public Model Model { get; set; }
        public int ModelId { get; set; }
        [ForeignKey("CarTypeId")]
        public ModelDiversity CarType { get; set; }
        public int? CarTypeId { get; set; }

        public string CarTypeName { get; set; }
        public string ImageUrl { get; set; }
        public long InspectionPrice { get; set; }
        public bool IsInExebition { get; set; }

        public string BodyTypeName { set; get; }
        public string BodyTypeEnglish { get; set; }

    }
}
