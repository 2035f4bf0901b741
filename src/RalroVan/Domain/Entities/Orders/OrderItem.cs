/*
 * One line of a UserOrder, naming which Product and how many, linked back through OrderId.
 */
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.Entities.User;

namespace RalroVan.Domain.Entities.Orders
{
    public class OrderItem
    {
        public int Id { get; set; }

        public UserOrder Order { get; set; }
        public int OrderId { get; set; }


        public Product Product { get; set; }
        public int ProductId { get; set; }

        public int Count { get; set; }
    }
}
