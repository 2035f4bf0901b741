/*
 * Input for a price lookup. Brand, model, year, variant and mileage are required strings, each
 * with its own error message, while body condition and replaced parts are optional.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.CalculatePrice
{
    public class ShowPriceRequest
    {
        [Required(ErrorMessage = "لطفا برند را انتخاب کنید")]
        public string Brand { get; set; }

        [Required(ErrorMessage = "لطفا مدل را انتخاب کنید")]
        public string Model { get; set; }

        [Required(ErrorMessage = "لطفا سال ساخت  را انتخاب کنید")]
        public string Year { get; set; }

        [DisplayName("تیپ خودرو")]
        [Required(ErrorMessage = "لطفا تنوع مدل را انتخاب  کنید")]
        public string TypeId { get; set; }


        /// <summary>
        /// Mileage arrives as a string, so any numeric check happens outside this type.
        /// </summary>
        [Required(ErrorMessage = "لطفا کارکرد خودور را وارد کنید")]
        public string Kilometer { get; set; }


        public string? Bodycondition { get; set; }
        public string? Replacedparts { get; set; }


    }
}
