/*
 * Shows one model variant with its image and the names of its model, manufacturer and year,
 * flattened to strings for display.
 */
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Media;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.ViewModels.ModelDiversitiesViewModel
{
    public class ModelDiversityViewModel
    {

        public int Id { get; set; }
        public string Name { get; set; }
        public virtual Image? Image { get; set; }
        public string ModelName { get; set; }
        public string ManufactureName { get; set; }
        public string YearOfConstruction { get; set; }
    }
}
