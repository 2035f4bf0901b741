/*
 * Defines an exhibition's car ad together with its images and a status message. The ForeignKey
 * attributes tie each navigation to its key property through nameof, so renaming either side means
 * updating the attribute. The manufacturer key is a plain int and so always holds a value. The
 * model, variant and year keys are nullable and may be left empty.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.CarFilter;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace Galrerix.Domain.Entities.Exhibitions
{
    public class ExhibitionAd
    {
        public int Id { get; set; }
        public string? Title { get; set; }
        public ExhibitionAdType AdType { get; set; }
        public DateTime CreatedDate { get; set; }

        [ForeignKey(nameof(ManufacturerId))]
        public Manufacturer? Manufacturer { get; set; }
        public int ManufacturerId { get; set; }

        [ForeignKey(nameof(ModelId))]
        public virtual Model? Model { get; set; }
        public int? ModelId { get; set; }

        [ForeignKey(nameof(ModelDiversityId))]
        public virtual ModelDiversity? ModelDiversity { get; set; }
        public int? ModelDiversityId { get; set; }

        [ForeignKey(nameof(YearOfConstructionId))]
        public virtual YearOfConstruction? YearOfConstruction { get; set; }
        public int? YearOfConstructionId { get; set; }
        public int Operation { get; set; }
        public string? Color { get; set; }
        public string? Insurance { get; set; }
        public DefType DefType { get; set; }
        public PriceType PriceType { get; set; }
        /// <summary>
        /// Price, prepayment and per-installment amounts are long, so large whole-currency values
        /// fit; nothing in this type ties EachInstallmentPrice to Price or InstallmentsCount.
        /// </summary>
        public long Price { get; set; }
        public long Prepayment { get; set; }
        public int InstallmentsCount { get; set; }
        public long EachInstallmentPrice { get; set; }
        public string? Description { get; set; }
        public virtual List<ExhibitionAdImage> Images { get; set; }
        public DateTime? ExpireTime { get; set; }
        public AdStatus AdStatus { get; set; }

        public virtual Exhibition? Exhibition { get; set; }
        /// <summary>
        /// Non-nullable, so every ad carries an exhibition key even though the Exhibition
        /// navigation itself is nullable.
        /// </summary>
        public int ExhibitionId { get; set; }
        public DocStatus DocStatus { get; set; }
        public string? DocType { get; set; }

        public BodyType BodyType { get; set; }

        public BodyStatus BodyStatus { get; set; }

        /// <summary>
        /// A single optional message rather than a list, so each ad pairs with at most one
        /// ExhibitionAdStatusMessage, which holds the ad's key in AdId.
        /// </summary>
        public virtual ExhibitionAdStatusMessage? AdStatusMessage { get; set; }

        public DateTime? InstantExpireTime { get; set; }
        /// <summary>
        /// New ads start as non-instant; InstantExpireTime and the two ladder times stay null until
        /// they are set.
        /// </summary>
        public bool IsInstant { get; set; } = false;
        public DateTime? LadderTime { get; set; }
        public DateTime? LadderExpireTime { get; set; }
        public string? Link { get; set; }
    }

    public class ExhibitionAdStatusMessage
    {
        public int Id { get; set; }
        public string? Message { get; set; }
        public virtual ExhibitionAd? Ad { get; set; }
        public int AdId { get; set; }
        public bool IsRead { get; set; } = false;
        /// <summary>
        /// Fully qualified because, inside this class, the Message property would otherwise shadow
        /// the Message namespace.
        /// </summary>
        public RalroVan.Domain.Entities.Message.MessageStatus Status { get; set; }
    }

    public class ExhibitionAdImage
    {
        public int Id { get; set; }
        public string? ImageName { get; set; }
        public string? ImageAlt { get; set; }
        public bool IsDefaultImage { get; set; }
        /// <summary>
        /// Sort position among the ad's images; IsDefaultImage is a separate flag and is not
        /// derived from Order.
        /// </summary>
        public int Order { get; set; }

        #region Ad

        public virtual ExhibitionAd? Ad { get; set; }
        public int AdId { get; set; }
        #endregion
    }
}
