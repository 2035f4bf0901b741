/*
 * Groups car inspections under a category with a name, an English name and two images;
 * CarInspections is the inverse side of CarInspection.CarInspectionCategory.
 */
namespace Galrerix.Domain.Entities.CarInspections
{
    public class CarInspectionCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string EnglishName { get; set; }


        public string Image { get; set; }
        public string LogoImage { get; set; }
        public virtual ICollection<CarInspection> CarInspections { get; set; }
    }
}
