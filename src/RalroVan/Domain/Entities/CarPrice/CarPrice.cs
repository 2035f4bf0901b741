/*
 * Titled, iconed group of price list rows; each CarPriceItem points back through CarPriceId.
 */
using System.Collections.Generic;

namespace RalroVan.Domain.Entities.CarPrice
{
    public class CarPrice
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string IconName { get; set; }
        public List<CarPriceItem> CarPriceItems { get; set; }
    }
}
