/*
 * Returns a price estimate as text: the max, min and current prices, plus other variants that each
 * have a name, a type name and a price string.
 */
namespace RalroVan.Domain.ViewModels.CalculatePrice
{
    public class CalculateCarPriceViewModel
    {
        public string MaxPrice { get; set; }
        public string MinPrice { get; set; }
        public string CurrentPrice { get; set; }
        public List<AnotherTypes> AnotherTypesList { get; set; }


    }
    public class AnotherTypes
    {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public string Price { get; set; }
    }
}
