/*
 * Stores a user's request to sell a car: contact name and phone, model and optional variant, city,
 * OperationCount, creation time and the chosen SellPackage.
 */
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.SellPackages;
using RalroVan.Domain.Entities.User;
using System;

namespace RalroVan.Domain.Entities.CarRequests
{
    public class RequestForSellCar
    {
        public int Id { get; set; }
        public string FullName { get; set; }
        public Model Model { get; set; }
        public int ModelId { get; set; }
        public ModelDiversity ModelDiversity { get; set; }
        /// <summary>
        /// Nullable, so a model alone is enough; the Model, City and SellPackage keys are
        /// non-nullable ints and so form required relationships under EF conventions.
        /// </summary>
        public int? ModelDiversityId { get; set; }
        public string PhoneNumber { get; set; }
        public UserApp User { get; set; }
        public string UserId { get; set; }
        public int OperationCount { get; set; }
        public DateTime CreatedDate { get; set; }
        public SellPackage SellPackage { get; set; }
        public int SellPackageId { get; set; }
        public City City { get; set; }
        public int CityId { get; set; }
        public bool IsFinally { get; set; }
    }
}
