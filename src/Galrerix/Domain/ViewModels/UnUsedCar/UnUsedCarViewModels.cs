/*
 * Models for new cars sold on the site: a read model with price fields, availability and Shamsi
 * date text, the create and edit forms, and a request that changes only the price. Only Name is
 * required on the forms. The price fields are plain longs, so an omitted price binds as 0.
 */
using Galrerix.Domain.Entities.UnUsedCars;
using RalroVan.Domain;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.ViewModels.Ad;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace Galrerix.Domain.ViewModels.UnUsedCar
{
    /// <summary>
    /// CreatedTime is the Shamsi date text.
    /// </summary>
    public class UnUsedCarViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public long FinalPrice { get; set; }
        public long PrePayment { get; set; }
        public string PhoneNumberToCall { get; set; }
        public bool IsAvailable { get; set; }
        public UnUsedCarPriceType PriceType { get; set; }
        public string CreatedTime { get; set; }
        /// <summary>
        /// Image here is RalroVan's Media entity, not the ad image request type the forms use.
        /// </summary>
        public List<Image> Images { get; set; }
    }

    /// <summary>
    /// A FinalPrice of 0 makes the car's price a consultation price.
    /// </summary>
    public class CreateUnUsedCarRequest
    {
        [DisplayName("نام خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("توضیحات")]
        public string Description { get; set; }

        [DisplayName("قیمت نهایی")]
        public long FinalPrice { get; set; }

        [DisplayName("پیش پرداخت")]
        public long PrePayment { get; set; }

        /// <summary>
        /// Has no pattern check, unlike the mobile fields of the order and seller forms, so any
        /// text is accepted.
        /// </summary>
        [DisplayName("شماره تماس")]
        public string PhoneNumberToCall { get; set; }

        public bool IsAvailable { get; set; }

        public List<CreateAdImageRequest> Images { get; set; }
    }

    /// <summary>
    /// Images are the kept images by Id, NewImages the uploads.
    /// </summary>
    public class EditUnUsedCarRequest
    {
        public int Id { get; set; }

        [DisplayName("نام خودرو")]
        [Required(ErrorMessage = ErrorMessages.Required)]
        public string Name { get; set; }

        [DisplayName("توضیحات")]
        public string Description { get; set; }

        [DisplayName("قیمت نهایی")]
        public long FinalPrice { get; set; }

        [DisplayName("پیش پرداخت")]
        public long PrePayment { get; set; }

        [DisplayName("شماره تماس")]
        public string PhoneNumberToCall { get; set; }

        public bool IsAvailable { get; set; }

        /// <summary>
        /// Neither image list has an initializer, so either one may be null when the form omits it.
        /// </summary>
        public List<EditAdImageRequest> Images { get; set; }

        public List<CreateAdImageRequest> NewImages { get; set; }
    }

    public class ChangePriceUnUsedCar
    {
        public int Id { get; set; }
        /// <summary>
        /// A single new price for the car named by Id.
        /// </summary>
        public long Price { get; set; }
    }
}
