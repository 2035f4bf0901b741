namespace Galrerix.Tests;

public class SmokeTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task Provinces()
    {
        site.Db(db => TestData.AddCatalogue(db));
        var json = await SiteFactory.Json(await site.CreateClient().GetAsync("/api/ChoseAddress/GetAllProvinces"));
        Assert.Equal("تهران", (string)json[0]["cities"][0]["name"]);
    }
}
