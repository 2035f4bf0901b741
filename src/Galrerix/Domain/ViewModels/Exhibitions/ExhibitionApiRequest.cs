/*
 * Form model that a showroom applicant posts. Model binding fills it and the data annotations
 * validate it, and the Persian display names appear in the error messages. The licence image
 * arrives as a file, so the request has to be sent as multipart form data.
 */
using Galrerix.Domain.Entities.Exhibitions;
using Microsoft.AspNetCore.Http;
using RalroVan.Domain;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Galrerix.Domain.ViewModels.Exhibitions
{
    /// <summary>
    /// The showroom registration form, with the licence image as an upload.
    /// </summary>
    public class ExhibitionApiRequest
    {
        [DisplayName("نام")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("نام خانوادگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Family { get; set; }

        [DisplayName("نام نمایشگاه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string ExhibitionName { get; set; }

        [DisplayName("شهر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CityId { get; set; }

        [DisplayName("آدرس")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Address { get; set; }

        /// <summary>
        /// Phone is only required and has no format check, unlike Mobile.
        /// </summary>
        [DisplayName("شماره تلفن")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Phone { get; set; }

        /// <summary>
        /// The pattern accepts exactly eleven digits that start with 09, for example 09121234567. A
        /// +98 prefix or spaces make it fail.
        /// </summary>
        [DisplayName("شماره همراه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره وارد شده معتبر نمی باشد!")]
        public string Mobile { get; set; }

        [DisplayName("تصویر جواز")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public IFormFile DocImage { get; set; }

        [DisplayName("نوع نمایشگاه")]
        public ExhibitionType ExhibitionType { get; set; }
    }
}
