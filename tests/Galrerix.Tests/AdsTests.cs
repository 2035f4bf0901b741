/*
 * End-to-end tests of the ads API through the test host's HTTP client. Each test seeds its own ads
 * through site.Db with TestData helpers, then calls the endpoints and checks the JSON they return.
 * Both tests share one SiteFactory through IClassFixture. Their ads use distinct titles and
 * catalogues, and queries are narrowed by title text such as فیلتر, so each test counts only its
 * own rows.
 */
using RalroVan.Domain.Entities.Ads;
using RalroVan.Domain.Entities.Cars;
using Newtonsoft.Json.Linq;

namespace Galrerix.Tests;

/// <summary>
/// Job 1: browsing ads, and the filters, sorts and pages of GetAds.
/// </summary>
public class AdsTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    /// <summary>
    /// One client from the shared factory serves every request in a test instance.
    /// </summary>
    private readonly HttpClient _client = site.CreateClient();

    [Fact]
    public async Task BrowsesAcceptedAds()
    {
        // The pending ad shares the catalogue of the two accepted ads, so the later assertions
        // show which endpoints leave it out and which still return it.
        var (instant, ladder, pending) = site.Db(db =>
        {
            var c = TestData.AddCatalogue(db, "کرج", "ساینا", 1401, "sedan");
            var instant = TestData.Ad(c, "فوری");
            instant.IsInstant = true;
            instant.Images = new() { new AdImage { ImageName = "a.jpg", IsDefaultImage = true } };
            var ladder = TestData.Ad(c, "نردبان");
            ladder.LadderTime = DateTime.Now;
            ladder.BodyType = BodyType.sedan;
            ladder.IsInstant = true;
            var pending = TestData.Ad(c, "در انتظار", price: 7, status: AdStatus.Pending);
            db.Ads.AddRange(instant, ladder, pending);
            db.SaveChanges();
            return (instant, ladder, pending);
        });

        // The query matches title text, and the test expects exactly one hit. The instant ad's
        // default image is served under /Media/Ads.
        var ads = await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetAds?query=ف"));
        Assert.Equal("فوری", (string)ads["data"].Single()["title"]);
        Assert.EndsWith("/Media/Ads/a.jpg", (string)ads["data"][0]["image"]);
        Assert.Equal("آزاد", (string)ads["data"][0]["docType"]);

        // An ad with no images gets default.png instead of an image name.
        Assert.EndsWith("/Media/Ads/default.png", (string)(await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetAds?query=نردبان")))["data"][0]["image"]);

        var instants = await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetInstantAds"));
        // Both ads marked IsInstant are expected. The ids are sorted before comparison because the
        // reply's order is not checked.
        Assert.Equal(new[] { instant.Id, ladder.Id }, instants.Select(a => (int)a["id"]).Order());
        Assert.EndsWith("/Media/Ads/default.png", (string)instants.Single(a => (int)a["id"] == ladder.Id)["image"]);
        Assert.Equal(ladder.Id, (int)(await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetLadderAds"))).Single()["id"]);
        // The reply leaves out the current ad and the pending ad of the same model, leaving only
        // the ladder ad.
        var similar = await SiteFactory.Json(await _client.GetAsync($"/api/Ads/GetSimilarAds?modelId={instant.ModelId}&currentId={instant.Id}"));
        Assert.Equal(ladder.Id, (int)similar.Single()["id"]);
        Assert.EndsWith("/Media/Ads/default.png", (string)similar.Single()["image"]);

        // GetAd returns even a pending ad by id, with its model and user, and the user's password
        // hash comes back null.
        var ad = await SiteFactory.Json(await _client.GetAsync($"/api/Ads/GetAd?id={pending.Id}"));
        Assert.Equal("ساینا", (string)ad["model"]["name"]);
        Assert.Null((string)ad["userApp"]["passwordHash"]);
        Assert.Equal(404, (int)(await _client.GetAsync("/api/Ads/GetAd?id=999")).StatusCode);

        var last = await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetLastAd"));
        Assert.Contains(last, a => (string)a["modelName"] == "تیپ 2 سدان" && (string)a["city"] == "کرج");
        // The pending ad, the only one priced 7, must not appear among the last ads.
        Assert.DoesNotContain(last, a => (long)a["price"] == 7);

        var counts = await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetAdsByBodyTypeCount"));
        Assert.Equal(1, (int)counts["sedan"]);
        Assert.Equal(1, (int)counts["convertible"]);

        // Relies on the Unit row with id 1 seeded by DataBaseContext.
        site.Db(db => db.Units.Find(1).AdPrice = 15000);
        Assert.Equal(15000, (int)(await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetPriceUnit")))["adPrice"]);
    }

    [Fact]
    public async Task FiltersSortsAndPages()
    {
        // Two catalogues with different cities, models and years, so the later filters can be told
        // apart.
        var (c, other) = site.Db(db =>
        {
            var c = TestData.AddCatalogue(db, "قم", "دنا", 1398);
            var other = TestData.AddCatalogue(db, "اراک", "رانا", 1395);
            // Seventeen ads priced 100 to 1700 in steps of 100, one more than a page holds.
            for (var i = 1; i <= 17; i++)
                db.Ads.Add(TestData.Ad(c, "فیلتر دنا", price: i * 100));
            var manual = TestData.Ad(other, "فیلتر رانا", price: 50, category: 1);
            manual.DefType = DefType.Manual;
            manual.Color = "مشکی";
            manual.Operation = 5000;
            manual.BodyType = BodyType.suv;
            db.Ads.Add(manual);
            db.SaveChanges();
            return (c, other);
        });

        // Every query shares the title filter فیلتر, so only this test's ads take part.
        async Task<JToken> Ads(string query) => await SiteFactory.Json(await _client.GetAsync("/api/Ads/GetAds?query=فیلتر&" + query));

        var firstPage = await Ads("sort=PriceLowToHigh");
        Assert.Equal(2, (int)firstPage["rowsCount"]);
        Assert.Equal(16, firstPage["data"].Count());
        Assert.Equal(100, (long)firstPage["data"][0]["price"]);
        // Page 2 holds the seventeenth row, the 1700 ad.
        var secondPage = await Ads("sort=PriceLowToHigh&page=2");
        Assert.Equal(1700, (long)secondPage["data"].Single()["price"]);
        Assert.Equal(1700, (long)(await Ads("sort=PriceHighToLow"))["data"][0]["price"]);

        // The price bounds are inclusive: 200, 300 and 400 give three rows.
        Assert.Equal(3, (await Ads("minPrice=200&maxPrice=400"))["data"].Count());
        Assert.Equal(2, (int)(await Ads("maxPrice=400"))["rowsCount"]);
        // The category 1 ad in the other city shows only when categoryId=1 is passed.
        Assert.Single((await Ads($"categoryId=1&cityId={other.CityId}"))["data"]);
        Assert.Empty((await Ads($"cityId={other.CityId}"))["data"]);
        // The colors value is a comma-separated list, and an ad matches if its color is any one of
        // them.
        Assert.Single((await Ads($"categoryId=1&models={other.ModelId}&defType=Manual&colors=مشکی,سفید&bodyType=suv"))["data"]);
        Assert.Empty((await Ads("categoryId=1&defType=Automatic"))["data"]);
        // Operation 5000 lies inside 4000 to 6000, and year 1395 lies inside 1390 to 1396.
        Assert.Single((await Ads("categoryId=1&minOperation=4000&maxOperation=6000"))["data"]);
        Assert.Single((await Ads("categoryId=1&minYear=1390&maxYear=1396"))["data"]);
        // All 17 ads of this model match, but only one page of 16 comes back.
        Assert.Equal(16, (await Ads($"models={c.ModelId}&modelTypes={c.DiversityId}&minYear=1398&maxYear=1398"))["data"].Count());
    }
}
