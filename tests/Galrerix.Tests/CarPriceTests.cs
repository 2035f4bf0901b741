/*
 * Calls the car price calculator API and checks the current price, a range around it and the other
 * trims of the same model, plus its replies to missing and malformed inputs.
 */
namespace Galrerix.Tests;

public class CarPriceTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task ShowPriceAnswersThePricesOfTheCarAsked()
    {
        var client = site.CreateClient();
        var json = await SiteFactory.Json(await client.GetAsync("/api/CalculateCarPrice/ShowPrice?Brand=peugeot&Model=206&Year=1400&TypeId=tip2&Kilometer=۵۰۰۰۰"));
        // The range is five percent either side of the current price: 600,000,000 × 1.05 =
        // 630,000,000 and × 0.95 = 570,000,000. The kilometre value in this request is sent in
        // Persian digits.
        Assert.Equal(("600,000,000", "630,000,000", "570,000,000"), ((string)json["currentPrice"], (string)json["maxPrice"], (string)json["minPrice"]));
        Assert.Equal(new[] { "peugeot 206 tip2 600,000,000", "peugeot 206 tip2 پلاس 630,000,000" },
            json["anotherTypesList"].Select(t => $"{t["name"]} {t["typeName"]} {t["price"]}"));

        json = await SiteFactory.Json(await client.GetAsync("/api/CalculateCarPrice/ShowPrice?Brand=peugeot&Model=206&Year=1401&TypeId=tip2&Kilometer=100000"));
        Assert.Equal("575,000,000", (string)json["currentPrice"]);

        var missing = await client.GetAsync("/api/CalculateCarPrice/ShowPrice?Brand=peugeot&Model=206&Year=1400&TypeId=tip2");
        Assert.Equal(400, (int)missing.StatusCode);
        Assert.Equal(404, (int)(await client.GetAsync("/api/CalculateCarPrice/ShowPrice?Brand=peugeot&Model=206&Year=x&TypeId=tip2&Kilometer=1")).StatusCode);
    }
}
