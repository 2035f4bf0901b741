namespace Galrerix.Domain.Entities.OilLearn
{
    public class CarBrand
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Image { get; set; }
    }

    /// <summary>
    /// The oil guide of one car; CarBrandId is a plain number, not a database relation.
    /// </summary>
    public class CarDetail
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public int CarBrandId { get; set; }
    }
}
