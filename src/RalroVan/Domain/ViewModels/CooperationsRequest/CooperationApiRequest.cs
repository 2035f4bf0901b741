/*
 * Form for a cooperation request. Name, family name, city, phone and cooperation type are
 * required, and a description is optional.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.CooperationsRequest
{
    public class CooperationApiRequest
    {
        [DisplayName("نام")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("نام خانوادگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Family { get; set; }

        [DisplayName("شهر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CityId { get; set; }

        /// <summary>
        /// When the number does not match 09 followed by nine digits, this custom error text is
        /// reported in place of the shared required message.
        /// </summary>
        [DisplayName("شماره تماس")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره وارد شده معتبر نمی باشد!")]
        public string PhoneNumber { get; set; }

        [DisplayName("نوع همکاری")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CooperationTypeId { get; set; }
        /// <summary>
        /// Has no Required attribute, so null or empty text passes.
        /// </summary>
        [DisplayName("توضیحات")]
        public string? Description { get; set; }
    }
}
