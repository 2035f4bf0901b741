/*
 * Forms for a seller. BecomeASellerRequest is the application to open a shop, and its name,
 * contact, city and address fields are all required. EditSellerProfileRequest updates the shop
 * name, the bank details and the document images. The Persian display names feed the validation
 * messages.
 */
using Microsoft.AspNetCore.Http;
using RalroVan.Domain;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Galrerix.Domain.ViewModels.SellerAgentViewModel
{
    /// <summary>
    /// PhoneNumber is the seller's mobile and user name; Phone the shop's telephone.
    /// </summary>
    public class BecomeASellerRequest
    {
        [DisplayName("نام")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("نام خانوادگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Family { get; set; }

        /// <summary>
        /// The mobile must be eleven digits that start with 09: 09121234567 passes, and 9121234567
        /// fails.
        /// </summary>
        [DisplayName("شماره موبایل")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره موبایل وارد شده معتبر نمی باشد")]
        public string PhoneNumber { get; set; }

        [DisplayName("شماره تلفن")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Phone { get; set; }

        [DisplayName("شهر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CityId { get; set; }

        [DisplayName("آدرس")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Address { get; set; }
    }

    public class EditSellerProfileRequest
    {
        [DisplayName("نام فروشگاه")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string ShopName { get; set; }

        /// <summary>
        /// Only ShopName is required here; the bank fields may be left empty.
        /// </summary>
        [DisplayName("شماره شبا")]
        public string Shaba { get; set; }

        [DisplayName("نام بانک")]
        public string BankName { get; set; }

        [DisplayName("شماره کارت")]
        public string CartId { get; set; }

        [DisplayName("نام صاحب کارت")]
        public string CartUserName { get; set; }

        /// <summary>
        /// Has no initializer, unlike the image lists of the product forms, so code that reads it
        /// must handle null.
        /// </summary>
        public List<IFormFile> DocImages { get; set; }
    }
}
