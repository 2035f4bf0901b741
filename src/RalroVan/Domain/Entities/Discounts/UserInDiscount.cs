/*
 * Links a user to a discount with a CreatedDate, which has no default and stays DateTime.MinValue
 * unless the caller sets it.
 */
using RalroVan.Domain.Entities.User;
using System;
using System.ComponentModel.DataAnnotations;

namespace RalroVan.Domain.Entities.Discounts
{
    public class UserInDiscount
    {
        public int Id { get; set; }
        public Discount Discount { get; set; }
        public int DiscountId { get; set; }
        public DateTime CreatedDate { get; set; }

        public UserApp UserApp { get; set; }
        public string UserAppId { get; set; }

    }
}
