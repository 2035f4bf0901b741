/*
 * Bound from a multipart post: name, descriptions, price, category, car category and the uploaded
 * images. Name, price and both category ids are required; the descriptions are optional.
 */
using Microsoft.AspNetCore.Http;
using RalroVan.Domain;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Galrerix.Domain.ViewModels.ShopViewModel
{
    /// <summary>
    /// The admin's new product form.
    /// </summary>
    public class AddProductViewModel
    {
        [DisplayName("نام محصول")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("توضیحات کوتاه")]
        public string ShortDescription { get; set; }

        [DisplayName("توضیحات")]
        public string Description { get; set; }

        [DisplayName("قیمت")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long Price { get; set; }

        [DisplayName("دسته بندی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ProductCategoryId { get; set; }

        [DisplayName("دسته بندی خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ProductCarCategoryId { get; set; }

        /// <summary>
        /// Starts as an empty list, so code can loop over it when no files were sent.
        /// </summary>
        [DisplayName("تصاویر")]
        public List<IFormFile> Images { get; set; } = new();
    }
}
