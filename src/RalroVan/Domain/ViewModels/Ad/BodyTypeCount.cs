/*
 * Holds one count per body style, six in all, each starting at 0 until it is filled.
 */
namespace RalroVan.Domain.ViewModels.Ad
{
    public class BodyTypeCount
    {
        public int Convertible { get; set; }
        public int Suv { get; set; }
        public int Coupe { get; set; }
        public int Sedan { get; set; }
        public int Hatchback { get; set; }
        public int Pickup { get; set; }
    }
}
