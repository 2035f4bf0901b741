/*
 * A car category that shop products are filed under, with its name.
 */
namespace Galrerix.Domain.Entities.Shop
{
    public class ProductCarCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }
}
