/*
 * Runs the oil-guide imports: /oil-best stores 28 brands with their image files, and every
 * /get-det call stores the same brand's detail entries again. Anonymous calls to /rm-dd are
 * refused and anonymous calls to /rm-o change nothing. The admin's calls then remove the duplicate
 * details and after that the brands.
 */
namespace Galrerix.Tests;

public class OilBestTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task BrandsAndSuzukiDetailsAreStoredAndRemoved()
    {
        var client = site.CreateClient();
        (await client.GetAsync("/oil-best")).EnsureSuccessStatusCode();
        var brand = site.Db(db => db.CarBrands.Single(b => b.Title == "سوزوکی"));
        Assert.Equal(28, site.Db(db => db.CarBrands.Count()));
        Assert.Equal("suzuki.jpg", brand.Image);
        Assert.True(File.Exists(site.MediaPath("oil", "suzuki.jpg")));

        (await client.GetAsync("/get-det")).EnsureSuccessStatusCode();
        var listed = await SiteFactory.Json(await client.GetAsync($"/api/OilGuide/GetDetail?id={brand.Id}"));
        Assert.Equal(new[] { "سوزوکی ویتارا", "سوزوکی گرند ویتارا" }, listed.Select(d => (string)d["name"]));
        (await client.GetAsync("/get-det")).EnsureSuccessStatusCode();
        var details = site.Db(db => db.CarDetails.OrderBy(d => d.Id).ToList());
        Assert.Equal(new[] { "سوزوکی ویتارا", "سوزوکی گرند ویتارا", "سوزوکی ویتارا", "سوزوکی گرند ویتارا" }, details.Select(d => d.Name));
        Assert.All(details, d =>
        {
            Assert.Equal(brand.Id, d.CarBrandId);
            Assert.Contains("روغن موتور: 5W30", d.Description);
            Assert.True(File.Exists(site.MediaPath("oil-car", d.Image)));
        });

        // The admin's /rm-dd keeps one detail of each name; the admin's rm-o removes the brands.
        Assert.Equal(401, (int)(await client.GetAsync("/rm-dd")).StatusCode);
        await client.GetAsync("/rm-o");
        Assert.Equal((4, 28), site.Db(db => (db.CarDetails.Count(), db.CarBrands.Count())));
        var admin = await Auth.Admin(site);
        (await admin.GetAsync("/rm-dd")).EnsureSuccessStatusCode();
        // The rows left are the two with the lowest ids, so the first stored detail of each name
        // is the one kept.
        Assert.Equal(new[] { "سوزوکی ویتارا", "سوزوکی گرند ویتارا" }, site.Db(db => db.CarDetails.OrderBy(d => d.Id).Select(d => d.Name).ToList()));
        (await admin.GetAsync("/rm-o")).EnsureSuccessStatusCode();
        Assert.Equal(0, site.Db(db => db.CarBrands.Count()));
    }
}
