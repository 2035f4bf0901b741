/*
 * Form model for creating an award: a name, an image file, a description, a point threshold and
 * discount settings, each checked by data annotations.
 */
using RalroVan.Domain.Entities.Discounts;
using Microsoft.AspNetCore.Http;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.AwardViewModels
{
    public class CreateAwardViewModel
    {
        [DisplayName("نام")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        /// <summary>
        /// Required on an IFormFile rejects a post that has no file under this field.
        /// </summary>
        [DisplayName("تصویر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public IFormFile ImageName { get; set; }

        [DisplayName("توضیحات")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Description { get; set; }

        [DisplayName("حداقل امتیاز")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long RequirementPoint { get; set; }

        [DisplayName("مقدار تخفیف")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long Value { get; set; }

        /// <summary>
        /// The only field here without Required, so it may be left at its enum default.
        /// </summary>
        [DisplayName("دسته بندی تخفیف")]
        public DiscountType DiscountType { get; set; }

        [DisplayName("نوع قیمت")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public DiscountPriceType DiscountPriceType { get; set; }
    }
}
