namespace Galrerix.Domain.Entities.UnUsedCars
{
    /// <summary>
    /// A new car for sale; its images are Image rows with RelatedType "UnUsedCar".
    /// </summary>
    public class UnUsedCar
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public long FinalPrice { get; set; }
        public long PrePayment { get; set; }
        public string PhoneNumberToCall { get; set; }
        public bool IsAvailable { get; set; }
        public UnUsedCarPriceType PriceType { get; set; }
        public DateTime CreatedTime { get; set; }
    }

    public enum UnUsedCarPriceType
    {
        ConsultationPrice,
        SetPrice
    }
}
