/*
 * One price list row under CarPrice; price, percent, status, type and date are all plain strings,
 * so any formatting or arithmetic happens wherever they are read.
 */
namespace RalroVan.Domain.Entities.CarPrice
{
    public class CarPriceItem
    {
        public int Id { get; set; }
        public CarPrice CarPrice { get; set; }
        public int CarPriceId { get; set; }
        public string Name { get; set; }
        public string PriceStatus { get; set; }
        public string Model { get; set; }
        public string Date { get; set; }
        public string PriceType { get; set; }
        public string PricePercent { get; set; }

        public string Price { get; set; }
    }
}
