/*
 * Holds an award edit form: required name, description, point threshold and discount value, an
 * enum-typed discount category and price type, and an optional replacement image uploaded
 * alongside the stored file name.
 */
using RalroVan.Domain.Entities.Discounts;
using Microsoft.AspNetCore.Http;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.AwardViewModels
{
    /// <summary>
    /// Edit form. Image holds the current stored file name, shown alongside the optional new
    /// upload.
    /// </summary>
    public class EditAwardViewModel
    {
        [DisplayName("نام")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        /// <summary>
        /// Nullable and without Required, so a form posted with no new file still passes
        /// validation.
        /// </summary>
        [DisplayName("تصویر")]
        public IFormFile? ImageName { get; set; }

        [DisplayName("توضیحات")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Description { get; set; }

        /// <summary>
        /// Longs pass Required at 0.
        /// </summary>
        [DisplayName("حداقل امتیاز")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long RequirementPoint { get; set; }

        [DisplayName("مقدار تخفیف")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long Value { get; set; }

        /// <summary>
        /// Has no Required attribute; if the field is not posted, the enum keeps its default value.
        /// </summary>
        [DisplayName("دسته بندی تخفیف")]
        public DiscountType DiscountType { get; set; }

        [DisplayName("نوع قیمت")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public DiscountPriceType DiscountPriceType { get; set; }

        public string? Image { get; set; }
    }
}
