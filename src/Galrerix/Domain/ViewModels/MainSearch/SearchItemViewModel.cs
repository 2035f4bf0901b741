/*
 * One main-search hit: an id and a name, plus the kind of record it points to.
 */
namespace Galrerix.Domain.ViewModels.MainSearch
{
    public class SearchItemViewModel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public SearchType SearchType { get; set; }
    }

    public enum SearchType
    {
        Accessory,
        CarPrice,
        CarInspection,
        UnusedCar
    }
}
