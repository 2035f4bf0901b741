/*
 * Seller-side product forms, plus the small requests behind single-field changes. The create and
 * edit forms carry name, description, prices, categories and images. Each change request pairs a
 * product Id with one new value. Images reuse the ad image request types, so product photos are
 * posted in the same shape as ad photos.
 */
using RalroVan.Domain;
using RalroVan.Domain.ViewModels.Ad;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Galrerix.Domain.ViewModels.ShopViewModel
{
    /// <summary>
    /// The seller's new product form; every entry of Images is a new upload.
    /// </summary>
    public class CreateProductViewModel
    {
        [DisplayName("نام محصول")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("توضیحات")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Description { get; set; }

        [DisplayName("قیمت")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long Price { get; set; }

        /// <summary>
        /// Optional: when left out it binds as 0.
        /// </summary>
        [DisplayName("قیمت همکاری")]
        public long CooperationPrice { get; set; }

        [DisplayName("دسته بندی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ProductCategoryId { get; set; }

        [DisplayName("دسته بندی خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ProductCarCategoryId { get; set; }

        /// <summary>
        /// Starts empty, so a create with no images still has a list to loop over.
        /// </summary>
        public List<CreateAdImageRequest> Images { get; set; } = new();
    }

    /// <summary>
    /// The seller's edit form: Images are the kept images by Id, NewImages the uploads.
    /// </summary>
    public class EditProductViewModel
    {
        public int Id { get; set; }

        [DisplayName("نام محصول")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("توضیحات")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Description { get; set; }

        [DisplayName("قیمت")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public long Price { get; set; }

        [DisplayName("قیمت همکاری")]
        public long CooperationPrice { get; set; }

        [DisplayName("دسته بندی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ProductCategoryId { get; set; }

        [DisplayName("دسته بندی خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ProductCarCategoryId { get; set; }

        /// <summary>
        /// Has no initializer while NewImages does, so this list can be null when the form sends no
        /// kept images.
        /// </summary>
        public List<EditAdImageRequest> Images { get; set; }

        public List<CreateAdImageRequest> NewImages { get; set; } = new();
    }

    public class ChangeProductPriceRequest
    {
        public int Id { get; set; }
        /// <summary>
        /// The new price for the product named by Id, as a whole long amount.
        /// </summary>
        public long Price { get; set; }
    }

    /// <summary>
    /// Count is the stock in EditCount and the order limit in EditLimitOrder.
    /// </summary>
    public class ChangeProductCountRequest
    {
        public int Id { get; set; }
        public int Count { get; set; }
    }

    public class ChangeProductStatusRequest
    {
        public int Id { get; set; }
        public bool Status { get; set; }
    }

    public class RemoveProductRequest
    {
        public int Id { get; set; }
    }
}
