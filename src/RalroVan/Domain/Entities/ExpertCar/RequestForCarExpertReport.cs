/*
 * Stores a request for an expert report on a car: model and optional variant, city, AddressDetail,
 * contact name and phone, and the requesting user. Unlike the buy and sell requests, it has no
 * creation time or IsFinally flag.
 */
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.User;

namespace RalroVan.Domain.Entities.ExpertCar
{
    public class RequestForCarExpertReport
    {
        public int Id { get; set; }
        public Model Model { get; set; }
        public int ModelId { get; set; }
        public ModelDiversity ModelDiversity { get; set; }
        public int? ModelDiversityId { get; set; }
        public City City { get; set; }
        public int CityId { get; set; }
        public string FullName { get; set; }
        public string PhoneNumber { get; set; }
        public string AddressDetail { get; set; }
        public UserApp UserApp { get; set; }
        public string UserAppId { get; set; }
    }

}
