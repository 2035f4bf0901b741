/*
 * Stores a user's request to buy a car: contact name and phone, wanted model and optional variant,
 * city, a minPrice amount, a description and the creation time.
 */
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.User;
using System;

namespace RalroVan.Domain.Entities.CarRequests
{
    public class RequestForBuyCar
    {
        public int Id { get; set; }
        public string FullName { get; set; }
        public Model Model { get; set; }
        public int ModelId { get; set; }
        public ModelDiversity ModelDiversity { get; set; }
        /// <summary>
        /// Nullable, so a request can name a model without a specific variant.
        /// </summary>
        public int? ModelDiversityId { get; set; }
        public string PhoneNumber { get; set; }
        public UserApp User { get; set; }
        public string UserId { get; set; }
        public long minPrice { get; set; }
        public DateTime CreatedDate { get; set; }
        public City City { get; set; }
        public int CityId { get; set; }
        /// <summary>
        /// Defaults to false for a new request; CreatedDate likewise has no default and starts as
        /// DateTime.MinValue.
        /// </summary>
        public bool IsFinally { get; set; }

        public string Description { get; set; }
    }
}
