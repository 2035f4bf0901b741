/*
 * A named maintenance item with a MinPrice to MaxPrice range for one ModelDiversity, grouped under
 * a MaintenanceCostCategory; the order of the two bounds is not enforced here.
 */
using RalroVan.Domain.Entities.CarFilter;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.MaintenanceCosts
{
    public class MaintenanceCost
    {
        public int Id { get; set; }

        public string Name { get; set; }


        public long MinPrice { get; set; }


        public long MaxPrice { get; set; }


        public MaintenanceCostCategory Category { get; set; }
        public int CategoryId { get; set; }


        public ModelDiversity ModelDiversity { get; set; }
        public int ModelDiversityId { get; set; }
    }
}
