/*
 * Models a published car inspection as a graph of entities. The CarInspection root belongs to one
 * CarInspectionCategory and owns its images and its groups of properties. Each CarPropertyTitle in
 * turn owns CarPropertyItem title/value rows. Every child carries both a navigation back to its
 * parent and the parent's integer key, so a link can be set by key alone without loading the
 * parent.
 */
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.Media;

namespace Galrerix.Domain.Entities.CarInspections
{
    public class CarInspection
    {
        public int Id { get; set; }
        public string ShortName { get; set; }
        public string Title { get; set; }
        public string? Description { get; set; }
        /// <summary>
        /// Gallery rows; each image points back to its inspection through
        /// CarInspectionImage.CarInspectionId.
        /// </summary>
        public List<CarInspectionImage> CarInspectionImages { get; set; }
        public string DrivingAndTechnicalPerformance { get; set; }
        public string AppearanceDesign { get; set; }
        public string CabinAndFacilities { get; set; }
        public string ValueVsPrice { get; set; }
        public string Quality { get; set; }

        public CarInspectionCategory CarInspectionCategory { get; set; }
        public int CarInspectionCategoryId { get; set; }
        public string Advantages { get; set; }
        public string Disadvantages { get; set; }
        /// <summary>
        /// Nullable, unlike the image list, so an inspection may carry no property groups at all;
        /// each group holds its own CarPropertyItems list.
        /// </summary>
        public List<CarPropertyTitle>? CarPropertyTitles { get; set; }
    }
    public class CarPropertyTitle
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public CarInspection CarInspection { get; set; }
        public int CarInspectionId { get; set; }
        public List<CarPropertyItem> CarPropertyItems { get; set; }
    }

    public class CarPropertyItem
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Value { get; set; }
        public CarPropertyTitle CarPropertyTitle { get; set; }
        public int CarPropertyTitleId { get; set; }
    }


    public class CarInspectionImage
    {
        public int Id { get; set; }
        public string? ImageName { get; set; }
        public CarInspection CarInspection { get; set; }
        public int CarInspectionId { get; set; }
    }
}
