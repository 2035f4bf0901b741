/*
 * A cooperation application with name, family name, phone and description, tied to a City and a
 * CooperationType through non-nullable int keys.
 */
using RalroVan.Domain.Entities.GeographicalInformation;

namespace RalroVan.Domain.Entities.cooperation
{
    public class CooperationRequest
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Family { get; set; }
        public string Description { get; set; }
        public string PhoneNumber { get; set; }

        public City City { get; set; }
        public int CityId { get; set; }

        public CooperationType CooperationType { get; set; }
        public int CooperationTypeId { get; set; }
    }
}
