/*
 * Request and view models for the cart and checkout: cart lines shown to the buyer, adding or
 * changing a product's count, attaching a delivery address to an order, and applying a discount
 * code. The address and the code are checked by data annotations, with Persian display names in
 * the messages.
 */
using RalroVan.Domain;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Galrerix.Domain.ViewModels.OrdersViewModel
{
    /// <summary>
    /// A cart line: Id is the product's, Max its stock.
    /// </summary>
    public class OrderViewModel
    {
        public int Id { get; set; }
        /// <summary>
        /// OrderId links the line to its order and is separate from the product's Id.
        /// </summary>
        public int OrderId { get; set; }
        public string Name { get; set; }
        public string Image { get; set; }
        public long Price { get; set; }
        public int Count { get; set; }
        public int Max { get; set; }
    }

    /// <summary>
    /// Id is the product's.
    /// </summary>
    public class AddToCartRequest
    {
        public int Id { get; set; }
        public int Count { get; set; }
    }

    public class UpdateCartRequest
    {
        public int Id { get; set; }
        public int Count { get; set; }
    }

    /// <summary>
    /// Id is the order's.
    /// </summary>
    public class AddOrderAddressRequest
    {
        public int Id { get; set; }

        [DisplayName("نام و نام خانوادگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string FullName { get; set; }

        [DisplayName("آدرس")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string FullAddress { get; set; }

        /// <summary>
        /// Accepts only an eleven-digit mobile that starts with 09, such as 09351234567.
        /// </summary>
        [DisplayName("شماره موبایل")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره موبایل وارد شده معتبر نمی باشد")]
        public string PhoneNumber { get; set; }

        [DisplayName("کد پستی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string PostCode { get; set; }
    }

    public class SetOrderDiscountRequest
    {
        /// <summary>
        /// Ties the code to an order id. Only the code carries validation.
        /// </summary>
        public int OrderId { get; set; }

        [DisplayName("کد تخفیف")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Code { get; set; }
    }
}
