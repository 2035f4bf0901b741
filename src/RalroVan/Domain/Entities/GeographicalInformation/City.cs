/*
 * A city belonging to one Province through the non-nullable ProvinceId key.
 */
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.GeographicalInformation
{
    public class City
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public Province Province { get; set; }

        public int ProvinceId { get; set; }
    }
}
