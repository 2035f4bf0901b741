/*
 * Groups MaintenanceCost rows under a name and an image; Image has no key property here, so EF
 * keeps its key as a shadow property.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using RalroVan.Domain.Entities.Media;

namespace RalroVan.Domain.Entities.MaintenanceCosts
{
    public class MaintenanceCostCategory
    {
        public int Id { get; set; }

        public string Name { get; set; }

        
        public Image Image { get; set; }

        public ICollection<MaintenanceCost> MaintenanceCosts { get; set; }


    }
}
