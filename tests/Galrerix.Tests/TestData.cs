/*
 * Builds the rows and request bodies the site tests share: a full car catalogue saved to the
 * database, unsaved ads that point at it, and multipart forms carrying a generated PNG.
 * AddCatalogue must run first, because Ad only copies the Ids held in a Catalogue and leaves
 * adding and saving the ad to the caller.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.CarFilter;
using RalroVan.Domain.Entities.Cars;
using RalroVan.Domain.Entities.GeographicalInformation;
using RalroVan.Persistence.Context;
using SkiaSharp;

namespace Galrerix.Tests;

/// <summary>
/// One car of each catalogue level, for tests that need the rows an ad points to.
/// </summary>
public record Catalogue(int CityId, int ManufacturerId, int ModelId, int YearId, int DiversityId, int CarId);

public static class TestData
{
    public static Catalogue AddCatalogue(DataBaseContext db, string city = "تهران", string model = "پژو 206", int year = 1400, string body = "hatchback")
    {
        var province = new Province { Name = "استان " + city, Cities = new List<City> { new() { Name = city } } };
        var maker = new Manufacturer { Name = "ایران خودرو " + model, EnglishName = "IKCO" };
        var carModel = new Model { Name = model, EnglishName = "model", NickName = "m", Manufacturer = maker };
        var carYear = new YearOfConstruction { CarYear = year, Model = carModel };
        var diversity = new ModelDiversity { CarTypeName = "تیپ 2", CarYear = carYear };
        var car = new Car { Title = model + " تیپ 2", Model = carModel, Brand = maker, CarType = diversity, Price = 5000000, BodyTypeEnglish = body, CarTypeName = "تیپ 2" };
        // Only the province and car are added; the city, manufacturer, model, year and diversity
        // are reached through navigation properties and inserted with them.
        db.AddRange(province, car);
        db.SaveChanges();
        // Ids are read after SaveChanges, once the database has assigned them.
        return new Catalogue(province.Cities.First().Id, maker.Id, carModel.Id, carYear.Id, diversity.Id, car.Id);
    }

    /// <summary>
    /// Defaults give an accepted ad of category 2 owned by the site user, built from c's Ids and
    /// not yet tracked by any context.
    /// </summary>
    public static Ad Ad(Catalogue c, string title = "آگهی", long price = 1000, AdStatus status = AdStatus.Accepted, int category = 2)
    {
        return new Ad
        {
            Title = title, Price = price, AdStatus = status, AdCategoryId = category, CityId = c.CityId, ModelId = c.ModelId,
            YearOfConstructionId = c.YearId, ModelDiversityId = c.DiversityId, CreatedDate = DateTime.Now,
            UserAppId = DataBaseContext.SiteUserId, Color = "سفید", Description = "توضیحات"
        };
    }

    /// <summary>
    /// A multipart form with a PNG in each named file field.
    /// </summary>
    public static MultipartFormDataContent Form(Dictionary<string, string> fields, params string[] fileFields)
    {
        var form = new MultipartFormDataContent();
        foreach (var field in fields)
            form.Add(new StringContent(field.Value), field.Key);
        foreach (var fileField in fileFields)
            form.Add(new ByteArrayContent(Png()), fileField, "car.png");
        return form;
    }

    /// <summary>
    /// A small PNG of one colour.
    /// </summary>
    public static byte[] Png(int width = 200, int height = 120)
    {
        using var bitmap = new SKBitmap(width, height);
        // Fills every pixel with one colour of red 30, green 60 and blue 90, so tests can compare
        // a stored file with a fresh call.
        bitmap.Erase(new SKColor(30, 60, 90));
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        return data.ToArray();
    }
}
