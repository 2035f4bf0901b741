/*
 * Gives the application services the database tables without depending on the concrete context. It
 * has one DbSet per entity, spanning the Galrerix and RalroVan entity namespaces, plus the change
 * tracker, the database facade and the save methods. Changes made through the sets stay in memory
 * until SaveChanges or SaveChangesAsync writes them all in one call.
 */
using Galrerix.Domain.Entities.CarInspections;
using Galrerix.Domain.Entities.Exhibitions;
using Galrerix.Domain.Entities.OilLearn;
using Galrerix.Domain.Entities.Problems;
using Galrerix.Domain.Entities.Sellers;
using Galrerix.Domain.Entities.Shop;
using Galrerix.Domain.Entities.UnUsedCars;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.ChangeTracking;
using Microsoft.EntityFrameworkCore.Infrastructure;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.CarPrice;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Newses;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.Shop;
using RalroVan.Domain.Entities.Units;

namespace RalroVan.Application.Interfaces.Context
{
    public interface IDataBaseContext
    {
        DbSet<Ad> Ads { get; set; }
        DbSet<AdImage> AdImages { get; set; }
        DbSet<Car> Cars { get; set; }
        DbSet<Model> Models { get; set; }
        DbSet<YearOfConstruction> YearOfConstructions { get; set; }
        DbSet<ModelDiversity> ModelDiversities { get; set; }
        DbSet<City> Cities { get; set; }
        DbSet<CarPrice> CarPrices { get; set; }
        DbSet<CarPriceItem> CarPriceItems { get; set; }
        DbSet<CarInspectionCategory> CarInspectionCategories { get; set; }
        DbSet<CarInspection> CarInspections { get; set; }
        DbSet<CarInspectionImage> CarInspectionImages { get; set; }
        DbSet<CarPropertyTitle> CarPropertyTitles { get; set; }
        DbSet<CarPropertyItem> CarPropertyItems { get; set; }
        DbSet<CarBrand> CarBrands { get; set; }
        DbSet<CarDetail> CarDetails { get; set; }
        DbSet<Product> Products { get; set; }
        /// <summary>
        /// The set is named Categories but holds ProductCategory rows from RalroVan's Shop
        /// namespace. ProductCarCategories holds Galrerix's type.
        /// </summary>
        DbSet<ProductCategory> Categories { get; set; }
        DbSet<ProductCarCategory> ProductCarCategories { get; set; }
        DbSet<SellerAgent> SellerAgents { get; set; }
        DbSet<Image> Images { get; set; }
        DbSet<Discount> Discounts { get; set; }
        DbSet<UserOrder> UserOrders { get; set; }
        DbSet<Unit> Units { get; set; }
        DbSet<News> Newses { get; set; }
        DbSet<UnUsedCar> UnusedCars { get; set; }
        DbSet<Problem> Problems { get; set; }
        DbSet<ExhibitionRequest> ExhibitionRequests { get; set; }

        /// <summary>
        /// Lets callers inspect tracked entities and use the database facade, for example to begin
        /// a transaction, through the interface.
        /// </summary>
        ChangeTracker ChangeTracker { get; }
        DatabaseFacade Database { get; }

        int SaveChanges();
        /// <summary>
        /// Returns the number of rows written. Passing a token lets a cancelled request stop the
        /// save.
        /// </summary>
        Task<int> SaveChangesAsync(CancellationToken cancellationToken = default);
    }
}
