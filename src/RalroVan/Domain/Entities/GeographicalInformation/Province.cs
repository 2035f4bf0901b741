/*
 * A named province whose Cities collection is the other side of City.ProvinceId.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.GeographicalInformation
{
    public class Province
    {
        public int Id { get; set; }

        public string Name { get; set; }

        
        public ICollection<City> Cities { get; set; }
    }
}
