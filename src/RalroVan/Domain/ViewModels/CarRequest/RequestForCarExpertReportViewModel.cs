/*
 * Form for requesting an expert report on a car. Model, city, name, phone and address detail are
 * required, and the variant is optional.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.CarRequest
{
    public class RequestForCarExpertReportViewModel
    {
        [DisplayName("نوع خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ModelId { get; set; }
        /// <summary>
        /// Nullable; it stays null when no variant is picked.
        /// </summary>
        [DisplayName("نوع خودرو")]
        public int? ModelDiversityId { get; set; }

        [DisplayName("شهر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CityId { get; set; }

        [DisplayName("نام و نام خانرادگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string FullName { get; set; }

        /// <summary>
        /// Only required here, with no 09 pattern check like the one on the buy and sell forms.
        /// </summary>
        [DisplayName("شماره همراه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string PhoneNumber { get; set; }

        [DisplayName("جزئیات آدرس")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string AddressDetail { get; set; }
    }
}
