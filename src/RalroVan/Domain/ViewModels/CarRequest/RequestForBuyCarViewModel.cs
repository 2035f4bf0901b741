/*
 * Form for asking to buy a car. Contact details, minimum budget, city, model and description are
 * required, and the variant is optional.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.CarRequest
{
    public class RequestForBuyCarViewModel
    {
        [DisplayName("نام و نام خانوداگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string FullName { get; set; }

        /// <summary>
        /// The pattern needs exactly eleven digits starting with 09: 09 followed by nine digits
        /// passes, while a ten-digit value or one with a +98 prefix fails.
        /// </summary>
        [DisplayName("شماره موبایل")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره موبایل وارد شده معتبر نمی باشد")]
        public string PhoneNumber { get; set; }

        [DisplayName("حداقل بودجه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long minPrice { get; set; }

        [DisplayName("شهر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CityId { get; set; }

        [DisplayName("نوع خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ModelId { get; set; }

        /// <summary>
        /// Nullable, so a request can name only the model.
        /// </summary>
        [DisplayName("نوع خودرو")]
        public int? ModelDiversityId { get; set; }

        [DisplayName("توضیحات")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Description { get; set; }
    }
}
