/*
 * Seeds rows straight into the database and reads them back through the anonymous JSON APIs. These
 * cover the car catalogue and provinces, cooperation types and requests, news, car reviews, the
 * main search list, the oil guide and new cars. All facts share one SiteFactory through the class
 * fixture and reuse one HttpClient. Get turns any response into JSON without checking its status,
 * so error cases call _client directly and read StatusCode.
 */
using Galrerix.Domain.Entities.CarInspections;
using Galrerix.Domain.Entities.OilLearn;
using Galrerix.Domain.Entities.UnUsedCars;
using Newtonsoft.Json.Linq;
using System.Net.Http.Json;
using RalroVan.Domain.Entities.cooperation;
using RalroVan.Domain.Entities.CarPrice;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Newses;
using RalroVan.Domain.Entities.Shop;

namespace Galrerix.Tests;

/// <summary>
/// Jobs 2, 3, 5, 6, 9, 11, 12 and 14: the anonymous read APIs and the cooperation form.
/// </summary>
public class CatalogueTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    private readonly HttpClient _client = site.CreateClient();

    private async Task<JToken> Get(string url) => await SiteFactory.Json(await _client.GetAsync(url));

    [Fact]
    public async Task CarCatalogueAndProvinces()
    {
        // The two catalogues differ in city, model, year and body type, so each filter below must
        // match exactly one of them for Single to pass.
        var c = site.Db(db => TestData.AddCatalogue(db, "شیراز", "سمند", 1399, "sedan"));
        site.Db(db => TestData.AddCatalogue(db, "یزد", "تیبا", 1397, "hatchback"));

        Assert.Contains(await Get("/api/ChoseCar/Manufacturers"), m => (int)m["id"] == c.ManufacturerId);
        Assert.Equal("سمند", (string)(await Get($"/api/ChoseCar/Models?manufacturerId={c.ManufacturerId}")).Single()["name"]);
        Assert.Equal(1399, (int)(await Get($"/api/ChoseCar/YearOfConstructions?modelId={c.ModelId}")).Single()["carYear"]);
        Assert.Equal(c.DiversityId, (int)(await Get($"/api/ChoseCar/ModelDiversities?YearId={c.YearId}")).Single()["id"]);
        Assert.Equal(c.CarId, (int)(await Get($"/api/ChoseCar/GetCar?brandId={c.ManufacturerId}&query=سمند")).Single()["id"]);
        Assert.Equal(c.CarId, (int)(await Get("/api/ChoseCar/SearchCar?type=sedan&minPrice=1&maxPrice=9000000")).Single()["id"]);
        // The year search is checked only after the seeded car's own Year is set to match.
        site.Db(db => db.Cars.Find(c.CarId).Year = 1399);
        Assert.Equal(c.CarId, (int)(await Get("/api/ChoseCar/SearchCar?year=1399")).Single()["id"]);

        var provinces = await Get("/api/ChoseAddress/GetAllProvinces");
        Assert.Contains(provinces, p => (string)p["cities"][0]["name"] == "شیراز");
    }

    [Fact]
    public async Task CooperationRequest()
    {
        var (cityId, typeId) = site.Db(db =>
        {
            var type = new CooperationType { Name = "نمایندگی" };
            db.CooperationTypes.Add(type);
            db.SaveChanges();
            return (TestData.AddCatalogue(db, "رشت").CityId, type.Id);
        });
        Assert.Equal("نمایندگی", (string)(await Get("/api/Cooperation/GetCooperationType")).Single()["name"]);

        var form = new { Name = "علی", Family = "رضایی", CityId = cityId, PhoneNumber = "09120000000", CooperationTypeId = typeId };
        var reply = await SiteFactory.Json(await _client.PostAsJsonAsync("/api/Cooperation/SubmitCooperationRequest", form));
        Assert.True((bool)reply["isSuccess"]);
        Assert.Equal("09120000000", site.Db(db => db.CooperationRequests.Single().PhoneNumber));

        // The anonymous object allows with; a three-digit phone number fails validation with HTTP
        // 400.
        var bad = await _client.PostAsJsonAsync("/api/Cooperation/SubmitCooperationRequest", form with { PhoneNumber = "123" });
        Assert.Equal(400, (int)bad.StatusCode);
    }

    [Fact]
    public async Task NewsListsPagesAndSearches()
    {
        var ids = site.Db(db =>
        {
            // Seventeen items one day apart; the last gets its own name so it can be found first
            // in the latest list and by search.
            var news = Enumerable.Range(1, 17).Select(i => new News
            {
                Name = i == 17 ? "خبر تازه" : "خبر " + i, Href = "n" + i, FeatureImage = "n.jpg", Body = "<p>متن</p>",
                CreatedTime = new DateTime(2024, 3, 20).AddDays(i)
            }).ToList();
            db.Newses.AddRange(news);
            db.SaveChanges();
            return news.Select(n => n.Id).ToList();
        });

        var last = await Get("/api/News/LastNews");
        // LastNews returns ten items, newest first, with createdTime formatted as a year/month/day
        // string in the Persian calendar.
        Assert.Equal(10, last.Count());
        Assert.Equal("خبر تازه", (string)last[0]["name"]);
        Assert.Equal("1403/01/18", (string)last[0]["createdTime"]);

        Assert.Equal("n3", (string)(await Get($"/api/News/SingleNews?id={ids[2]}"))["href"]);
        Assert.Equal(404, (int)(await _client.GetAsync("/api/News/SingleNews?id=999")).StatusCode);

        var page2 = await Get("/api/News/Index?page=2");
        // With 17 items, page 2 holds only the oldest one while rowsCount is 2. So rowsCount here
        // counts pages, and a page holds 16 items.
        Assert.Equal(2, (int)page2["rowsCount"]);
        Assert.Equal("خبر 1", (string)page2["data"].Single()["name"]);
        var found = await Get("/api/News/Index?query=تازه");
        Assert.Equal(1, (int)found["rowsCount"]);
    }

    [Fact]
    public async Task CarReviews()
    {
        var id = site.Db(db =>
        {
            // The whole review graph is saved with one Add, so EF Core inserts the category,
            // images, property titles and items along with it.
            var review = new CarInspection
            {
                ShortName = "X", Title = "بررسی", DrivingAndTechnicalPerformance = "8", AppearanceDesign = "7", CabinAndFacilities = "6",
                ValueVsPrice = "5", Quality = "9", Advantages = "خوب", Disadvantages = "گران",
                CarInspectionCategory = new CarInspectionCategory { Name = "مزدا", EnglishName = "mazda", Image = "c.jpg", LogoImage = "l.png" },
                CarInspectionImages = new() { new CarInspectionImage { ImageName = "i.jpg" } },
                CarPropertyTitles = new() { new CarPropertyTitle { Title = "موتور", CarPropertyItems = new() { new CarPropertyItem { Title = "حجم", Value = "2000" } } } }
            };
            db.CarInspections.Add(review);
            db.SaveChanges();
            return review.Id;
        });

        var reviews = await Get("/api/CarInspections/GetReviews");
        // The logo comes back as a URL ending in the category-logo media path, and the category
        // lists the review among its links.
        Assert.EndsWith("/Media/CarInspectionCategory/l.png", (string)reviews.Single()["logoImage"]);
        Assert.Equal(id, (int)reviews.Single()["carLinks"].Single()["id"]);

        var review = await Get($"/api/CarInspections/GetSingleReview?id={id}");
        Assert.Equal("2000", (string)review["carPropertyTitles"][0]["carPropertyItems"][0]["value"]);
        Assert.Equal(404, (int)(await _client.GetAsync("/api/CarInspections/GetSingleReview?id=999")).StatusCode);
    }

    [Fact]
    public async Task SearchDataOilGuideAndNewCars()
    {
        // Created outside the lambda so the Id set by the save can be compared with the search
        // results afterwards.
        var price = new CarPrice { Title = "قیمت پژو", CarPriceItems = new() { new CarPriceItem { Name = "پژو 405" }, new CarPriceItem { Name = "پژو پارس" } } };
        var (brandId, carId) = site.Db(db =>
        {
            db.Products.Add(new Product { Name = "روغن", ProductCategoryId = 1, ProductCarCategoryId = 10 });
            db.CarPrices.Add(price);
            var brand = new CarBrand { Title = "سوزوکی" };
            db.CarBrands.Add(brand);
            db.SaveChanges();
            // Two details share a name, so the later /rm-dd call has a duplicate to remove.
            db.CarDetails.AddRange(
                new CarDetail { Name = "ویتارا", CarBrandId = brand.Id },
                new CarDetail { Name = "ویتارا", CarBrandId = brand.Id },
                new CarDetail { Name = "سوئیفت", CarBrandId = brand.Id });
            var car = new UnUsedCar { Name = "خودرو صفر", FinalPrice = 100, IsAvailable = true, CreatedTime = new DateTime(2024, 3, 20) };
            db.UnusedCars.Add(car);
            db.SaveChanges();
            // Images link to their owner by RelatedId and RelatedType, so the car is saved first
            // to get its id.
            db.Images.Add(new Image { RelatedId = car.Id, RelatedType = "UnUsedCar", ImageSrc = "u.jpg" });
            return (brand.Id, car.Id);
        });

        var search = await Get("/api/MainSearch/GetSearchData");
        // The list runs products, then the price title, then its items, then new cars. The three
        // middle entries all carry the parent price's id rather than their own.
        Assert.Equal(new[] { "روغن", "قیمت پژو", "پژو 405", "پژو پارس", "خودرو صفر" }, search.Select(s => (string)s["name"]));
        Assert.All(search.Skip(1).Take(3), s => Assert.Equal(price.Id, (int)s["id"]));

        Assert.Equal("سوزوکی", (string)(await Get("/api/OilGuide/GetBrands")).Single()["title"]);
        Assert.Equal(3, (await Get($"/api/OilGuide/GetDetail?id={brandId}")).Count());
        Assert.Equal(404, (int)(await _client.GetAsync("/api/OilGuide/GetDetail?id=999")).StatusCode);
        (await (await Auth.Admin(site)).GetAsync("/rm-dd")).EnsureSuccessStatusCode();
        Assert.Equal(new[] { "سوئیفت", "ویتارا" }, site.Db(db => db.CarDetails.Select(d => d.Name).OrderBy(n => n).ToList()));

        var cars = await Get("/api/UnUsedCar/GetUnUsedCarList");
        Assert.Equal("u.jpg", (string)cars.Single()["images"].Single()["imageSrc"]);
        Assert.Equal(carId, (int)(await Get("/api/UnUsedCar/GetLastUnUsedCarList")).Single()["id"]);
        Assert.Equal("1403/01/01", (string)(await Get($"/api/UnUsedCar/GetDetailUnUsedCar?id={carId}"))["createdTime"]);
        Assert.Equal(404, (int)(await _client.GetAsync("/api/UnUsedCar/GetDetailUnUsedCar?id=999")).StatusCode);
    }
}
