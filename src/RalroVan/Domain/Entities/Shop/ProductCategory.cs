/*
 * Shop category with a required Name and Slug, image paths for the category and its banner, and
 * the Products in it; Required rejects null, empty and whitespace-only strings.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.Shop
{
    public class ProductCategory
    {
        public int Id { get; set; }

        [DisplayName("نام دسته بندی")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Name { get; set; }

        [DisplayName("پیوند یکتا")]
        [Required(ErrorMessage = "لطفا {0} را وارد کنید")]
        public string Slug { get; set; }

        [DisplayName("تصویر دسته بندی")]
        public string Image { get; set; }
        /// <summary>
        /// BannerImage has no display name or validation, unlike Image.
        /// </summary>
        public string BannerImage { get; set; }

        public ICollection<Product> Products { get; set; }
    }
}
