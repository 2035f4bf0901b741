/*
 * Form for listing a car for sale. Name, phone, mileage, sale package, city and model are
 * required, while the model variant is optional.
 */
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.CarRequest
{
    public class RequestForSellCarViewModel
    {
        [DisplayName("نام و نام خانوادگی")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string FullName { get; set; }

        /// <summary>
        /// Optional variant; ModelId below carries the required model choice.
        /// </summary>
        [DisplayName("مدل خودرو")]
        public int? ModelDiversityId { get; set; }


        /// <summary>
        /// Uses the same 09-prefixed eleven-digit pattern as the buy form.
        /// </summary>
        [DisplayName("شماره موبایل")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        [RegularExpression(@"^09[0-9]{9}$", ErrorMessage = "شماره موبایل وارد شده معتبر نمی باشد")]
        public string PhoneNumber { get; set; }

        [DisplayName("کارکرد خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int OperationCount { get; set; }
        /// <summary>
        /// Refers to a sale package by its key; the package itself is not held here.
        /// </summary>
        [DisplayName("پکیج فروش")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int SellPackageId { get; set; }
        [DisplayName("شهر")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int CityId { get; set; }

        [DisplayName("نوع خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public int ModelId { get; set; }

       
    }
}
