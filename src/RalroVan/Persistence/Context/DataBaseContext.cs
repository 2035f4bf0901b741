/*
 * Builds the Entity Framework Core context that holds the Identity tables for UserApp alongside
 * one table per domain entity, and seeds a few fixed rows. The Identity base class maps users,
 * roles and their link tables in its own OnModelCreating, which the override calls before adding
 * seed data, so the seeded users and roles land on entities that are already configured. Every
 * seed row carries an explicit key: tests and endpoints read them back by those ids, such as the
 * Unit with id 1, and the seller agents all point at SiteUserId.
 */
using Galrerix.Domain.Entities.CarInspections;
using Galrerix.Domain.Entities.Exhibitions;
using Galrerix.Domain.Entities.OilLearn;
using Galrerix.Domain.Entities.Problems;
using Galrerix.Domain.Entities.Sellers;
using Galrerix.Domain.Entities.Shop;
using Galrerix.Domain.Entities.UnUsedCars;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using RalroVan.Application.Interfaces.Context;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.CarPrice;
using RalroVan.Domain.Entities.CarRequests;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.cooperation;
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.ExpertCar;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Newses;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.Entities.Units;
using RalroVan.Domain.Entities.User;

namespace RalroVan.Persistence.Context
{
    /// <summary>
    /// Implements IDataBaseContext so services can depend on the interface, while IdentityDbContext
    /// with UserApp as the user type supplies the Identity schema.
    /// </summary>
    public class DataBaseContext : IdentityDbContext<UserApp>, IDataBaseContext
    {
        /// <summary>
        /// Owner of the scraped Divar ads and of the seeded seller agents.
        /// </summary>
        public const string SiteUserId = "0a0b379d-0e7a-442e-a90a-ba103f8595885";

        /// <summary>
        /// The options come from dependency injection, so the database provider and connection are
        /// chosen where the context is registered.
        /// </summary>
        public DataBaseContext(DbContextOptions<DataBaseContext> options) : base(options)
        {
        }

        /// <summary>
        /// Each DbSet maps one table, and by EF Core convention the table takes the property name,
        /// so ProductCategory rows live in Categories and UnUsedCar rows in UnusedCars.
        /// </summary>
        public DbSet<Ad> Ads { get; set; }
        public DbSet<AdImage> AdImages { get; set; }
        public DbSet<AdCategory> AdCategories { get; set; }
        public DbSet<Car> Cars { get; set; }
        public DbSet<Manufacturer> Manufacturers { get; set; }
        public DbSet<Model> Models { get; set; }
        public DbSet<YearOfConstruction> YearOfConstructions { get; set; }
        public DbSet<ModelDiversity> ModelDiversities { get; set; }
        public DbSet<Province> Provinces { get; set; }
        public DbSet<City> Cities { get; set; }
        public DbSet<CarPrice> CarPrices { get; set; }
        public DbSet<CarPriceItem> CarPriceItems { get; set; }
        public DbSet<CarInspectionCategory> CarInspectionCategories { get; set; }
        public DbSet<CarInspection> CarInspections { get; set; }
        public DbSet<CarInspectionImage> CarInspectionImages { get; set; }
        public DbSet<CarPropertyTitle> CarPropertyTitles { get; set; }
        public DbSet<CarPropertyItem> CarPropertyItems { get; set; }
        public DbSet<CarBrand> CarBrands { get; set; }
        public DbSet<CarDetail> CarDetails { get; set; }
        public DbSet<Product> Products { get; set; }
        public DbSet<ProductCategory> Categories { get; set; }
        public DbSet<ProductCarCategory> ProductCarCategories { get; set; }
        public DbSet<SellerAgent> SellerAgents { get; set; }
        public DbSet<Image> Images { get; set; }
        public DbSet<Discount> Discounts { get; set; }
        public DbSet<UserOrder> UserOrders { get; set; }
        public DbSet<OrderItem> OrderItems { get; set; }
        public DbSet<Unit> Units { get; set; }
        public DbSet<News> Newses { get; set; }
        public DbSet<UnUsedCar> UnusedCars { get; set; }
        public DbSet<Problem> Problems { get; set; }
        public DbSet<ExhibitionRequest> ExhibitionRequests { get; set; }
        public DbSet<CooperationType> CooperationTypes { get; set; }
        public DbSet<CooperationRequest> CooperationRequests { get; set; }
        public DbSet<RequestForCarExpertReport> RequestCarExpertReports { get; set; }
        public DbSet<RequestForBuyCar> RequestsForBuyCar { get; set; }
        public DbSet<RequestForSellCar> RequestsForSellCar { get; set; }

        /// <summary>
        /// Seeds only the rows that the code names by id.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder builder)
        {
            // Must run first: the base call configures the Identity keys and relations that the
            // HasData calls on IdentityRole and UserApp rely on.
            base.OnModelCreating(builder);

            // Every value is fixed, including ConcurrencyStamp, which IdentityRole otherwise fills
            // with a new GUID; EF Core compares seed values between migrations, so a changing
            // stamp would make each migration update these rows again.
            builder.Entity<IdentityRole>().HasData(
                new IdentityRole { Id = "1", Name = "admin", NormalizedName = "ADMIN", ConcurrencyStamp = "1" },
                new IdentityRole { Id = "2", Name = "Seller", NormalizedName = "SELLER", ConcurrencyStamp = "2" });
            // The site user gets no password hash, so a password check for it fails and Login
            // cannot issue it a token; its stamps reuse the fixed id to keep the seed identical
            // between migrations.
            builder.Entity<UserApp>().HasData(new UserApp
            {
                Id = SiteUserId,
                UserName = "galrerix",
                NormalizedUserName = "GALRERIX",
                FullName = "Galrerix",
                SecurityStamp = SiteUserId,
                ConcurrencyStamp = SiteUserId
            });
            // Unit 1 is the row whose AdPrice GetPriceUnit returns; the ads test changes it
            // through Find(1), so this id has to stay 1.
            builder.Entity<Unit>().HasData(new Unit { Id = 1 });
            // Ads point at these categories by id; the ads tests filter with categoryId=1.
            builder.Entity<AdCategory>().HasData(
                new AdCategory { Id = 1, Name = "صفر کیلومتر" },
                new AdCategory { Id = 2, Name = "کارکرده" });
            // HasData rows are matched by key, so the ids 1, 9 and 10 must stay as they are;
            // renumbering them would make a migration delete and reinsert the rows.
            builder.Entity<SellerAgent>().HasData(
                new SellerAgent { Id = 1, UserAppId = SiteUserId, ShopName = "Galrerix" },
                new SellerAgent { Id = 9, UserAppId = SiteUserId, ShopName = "Packages" },
                new SellerAgent { Id = 10, UserAppId = SiteUserId, ShopName = "RavanMotor" });
            builder.Entity<ProductCategory>().HasData(
                new ProductCategory { Id = 1, Name = "روغن موتور", Slug = "oil" },
                new ProductCategory { Id = 10, Name = "فیلتر کابین", Slug = "cabin-filter" });
            // A single car category with id 10, matching the id of the cabin-filter product
            // category.
            builder.Entity<ProductCarCategory>().HasData(new ProductCarCategory { Id = 10, Name = "همه خودروها" });
        }
    }
}
