/*
 * A user's order with Price and FinalPrice, an optional Discount through the nullable DiscountId,
 * a TransId, shipping contact fields and its OrderItems lines. OrderType together with RelatedId
 * points at a related record without a foreign key.
 */
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.User;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalroVan.Domain.Entities.Orders
{
    public class UserOrder
    {
        public int Id { get; set; }
        public UserApp User { get; set; }
        public string UserId { get; set; }
        public DateTime CreatedDate { get; set; }
        public bool IsFinally { get; set; }
        public long Price { get; set; }
        public long FinalPrice { get; set; }
        public string TransId { get; set; }
        public OrderType OrderType { get; set; }
        public int RelatedId { get; set; }
        /// <summary>
        /// HaveDiscount is stored separately from DiscountId, so this class does not keep the two
        /// in step.
        /// </summary>
        public bool HaveDiscount { get; set; }

        [ForeignKey("DiscountId")]
        public Discount Discount { get; set; }
        public int? DiscountId { get; set; }
        public string FullAddress { get; set; }
        public string FullName { get; set; }
        public string PostCode { get; set; }
        public string PhoneNumber { get; set; }


        public virtual ICollection<OrderItem> OrderItems { get; set; }
    }
}
