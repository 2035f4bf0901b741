/*
 * Entity for a car advertisement. It holds the listing details, the status values, and the times
 * for instant and ladder placement. It has foreign keys to city, model, optional model variant,
 * year, category and owning user, plus its images and status message.
 */
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.Message;
using RalroVan.Domain.Entities.User;
using System;
using System.Collections.Generic;

namespace RalroVan.Domain.Entities.Ads
{
    public class Ad
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public long Price { get; set; }
        public int Operation { get; set; }
        public string Color { get; set; }
        public string Insurance { get; set; }
        public string DocType { get; set; }
        public DocStatus DocStatus { get; set; }
        public DefType DefType { get; set; }
        public BodyType BodyType { get; set; }
        public BodyStatus BodyStatus { get; set; }
        public AdType AdType { get; set; }
        public AdStatus AdStatus { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsInstant { get; set; }
        /// <summary>
        /// These nullable times stay empty unless the ad is made instant or laddered.
        /// </summary>
        public DateTime? InstantExpireTime { get; set; }
        public DateTime? LadderTime { get; set; }
        public DateTime? LadderExpireTime { get; set; }
        public string Link { get; set; }

        public City City { get; set; }
        public int CityId { get; set; }
        public Model Model { get; set; }
        public int ModelId { get; set; }
        public ModelDiversity ModelDiversity { get; set; }
        /// <summary>
        /// The only optional car reference. The other ids are non-nullable ints, so every ad needs
        /// a city, model, year and category.
        /// </summary>
        public int? ModelDiversityId { get; set; }
        public YearOfConstruction YearOfConstruction { get; set; }
        public int YearOfConstructionId { get; set; }
        public AdCategory AdCategory { get; set; }
        public int AdCategoryId { get; set; }
        public UserApp UserApp { get; set; }
        public string UserAppId { get; set; }
        /// <summary>
        /// Kept as a plain user id, with no navigation property beside it.
        /// </summary>
        public string ExpertUserId { get; set; }

        public List<AdImage> Images { get; set; }
        public AdStatusMessage AdStatusMessage { get; set; }
    }
}
