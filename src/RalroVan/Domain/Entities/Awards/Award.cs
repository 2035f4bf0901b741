/*
 * Describes a redeemable reward: a point threshold in RequirementPoint, an amount in Value, and
 * the same DiscountType and DiscountPriceType enums that Discount uses.
 */
using RalroVan.Domain.Entities.Discounts;
using System;
using System.ComponentModel;

namespace RalroVan.Domain.Entities.Awards
{
    public class Award
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ImageName { get; set; }
        public string Description { get; set; }
        //امتیاز مورد نیاز
        public long RequirementPoint { get; set; }
        public long Value { get; set; }
        public DiscountType DiscountType { get; set; }
        public DiscountPriceType DiscountPriceType { get; set; }
        public DateTime CreatedTime { get; set; }
        /// <summary>
        /// IsActive has no initializer, so a new Award starts inactive until a caller sets it.
        /// </summary>
        public bool IsActive { get; set; }
    }
}
