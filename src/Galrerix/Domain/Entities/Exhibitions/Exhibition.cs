/*
 * A showroom with its id and name, declared alongside three showroom enum types.
 */
namespace Galrerix.Domain.Entities.Exhibitions
{
    public class Exhibition
    {
        public int Id { get; set; }
        public string Name { get; set; }
    }

    public enum ExhibitionType
    {
    }

    public enum ExhibitionAdType
    {
    }

    public enum PriceType
    {
    }
}
