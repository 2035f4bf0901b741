/*
 * Captures an application to register an exhibition, validated by data annotations. Every contact
 * and location field is required and reports the shared ErrorMessages.Required text under its
 * display name.
 */
using RalroVan.Domain;
using RalroVan.Domain.Entities.GeographicalInformation;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Galrerix.Domain.Entities.Exhibitions
{
    public class ExhibitionRequest
    {
        public int Id { get; set; }

        [DisplayName("نام")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("نام خانوادگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Family { get; set; }

        [DisplayName("نام نمایشگاه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string ExhibitionName { get; set; }
        /// <summary>
        /// There is a CityId key but no ProvinceId property, so Province has no key of its own on
        /// this type.
        /// </summary>
        public virtual Province? Province { get; set; }
        public virtual City? City { get; set; }

        [DisplayName("شهر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CityId { get; set; }


        [DisplayName("آدرس")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Address { get; set; }

        [DisplayName("شماره تلفن")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Phone { get; set; }

        [DisplayName("شماره همراه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Mobile { get; set; }

        /// <summary>
        /// Held as a string, not an uploaded IFormFile.
        /// </summary>
        [DisplayName("تصویر جواز")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string DocImage { get; set; }

        [DisplayName("نوع نمایشگاه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public ExhibitionType ExhibitionType { get; set; }

        /// <summary>
        /// Requests start unconfirmed; nothing in this type changes the flag.
        /// </summary>
        public bool IsConfirm { get; set; } = false;

    }
}
