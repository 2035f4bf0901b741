namespace Galrerix.Domain.ViewModels.CarInspections
{
    /// <summary>
    /// A review category with image URLs and links to its reviews.
    /// </summary>
    public class CarInspectionViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string EnglishName { get; set; }
        public string LogoImage { get; set; }
        public string Image { get; set; }
        public List<CarInspectionLinkViewModel> CarLinks { get; set; }
    }

    public class CarInspectionLinkViewModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
    }
}
