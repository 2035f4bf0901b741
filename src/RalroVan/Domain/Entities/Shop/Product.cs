/*
 * Shop product with a category, a car category, Price and OffPrice, a stock Count, images and a
 * SellerAgent.
 */
using RalroVan.Domain.Entities.Media;
using Galrerix.Domain.Entities.Sellers;
using Galrerix.Domain.Entities.Shop;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace RalroVan.Domain.Entities.Shop
{
    public class Product
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string ShortDescription { get; set; }
        public string Description { get; set; }
        public ProductCategory ProductCategory { get; set; }
        public int ProductCategoryId { get; set; }
        /// <summary>
        /// ForeignKey names the key explicitly; ProductCarCategoryId is a non-nullable int, so
        /// every product needs a car category.
        /// </summary>
        [ForeignKey("ProductCarCategoryId")]
        public ProductCarCategory ProductCarCategory { get; set; }
        public int ProductCarCategoryId { get; set; }
        public DateTime CreateDate { get; set; }
        public List<Image> Images { get; set; }
        public long Price { get; set; }
        public long OffPrice { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// New products start available, assigned to seller agent id 1 and with LimitOrder 2,
        /// unless callers set other values.
        /// </summary>
        public bool IsAvailable { get; set; } = true;
        public SellerAgent SellerAgent { get; set; }
        public int SellerAgentId { get; set; } = 1;
        public int LimitOrder { get; set; } = 2;
        public long CooperationPrice { get; set; }
    }
}
