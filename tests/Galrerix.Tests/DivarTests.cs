using Galrerix.WebSite.CronJobs;
using Microsoft.EntityFrameworkCore;
using RalroVan.Domain.Entities.Ads;

namespace Galrerix.Tests;

public class DivarTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    private List<Ad> Ads() => site.Db(db => db.Ads.Include(a => a.Images).OrderBy(a => a.Id).ToList());

    [Fact]
    public async Task AdsAreStoredOnceWithoutTheExpensiveOneOrUnknownCities()
    {
        // Only Tehran is known: /div stores the Tehran ad and skips the Shiraz one and the expensive one.
        var tehran = site.Db(db => TestData.AddCatalogue(db));
        (await site.CreateClient().GetAsync("/div")).EnsureSuccessStatusCode();
        var ad = Assert.Single(Ads());
        Assert.Equal((StandIn.Url + "/divar/v/peugeot-206-tehran", tehran.ModelId, tehran.YearId, tehran.CityId, 650000000L, 50000, "سفید"),
            (ad.Link, ad.ModelId, ad.YearOfConstructionId, ad.CityId, ad.Price, ad.Operation, ad.Color));
        Assert.True(File.Exists(site.MediaPath("Ads", Assert.Single(ad.Images).ImageName)));

        // Shiraz becomes known: the job stores its ad, skips the one already stored and the expensive one.
        var shiraz = site.Db(db => TestData.AddCatalogue(db, "شیراز", "پراید 131"));
        await site.RunJob<GetDivarAdsJob>();
        var ads = Ads();
        Assert.Equal(new[] { "peugeot-206-tehran", "peugeot-206-shiraz" }, ads.Select(a => a.Link.Split('/').Last()));
        Assert.Equal((tehran.ModelId, tehran.YearId, shiraz.CityId, 720000000L, 12500, AdStatus.Accepted),
            (ads[1].ModelId, ads[1].YearOfConstructionId, ads[1].CityId, ads[1].Price, ads[1].Operation, ads[1].AdStatus));
        Assert.True(File.Exists(site.MediaPath("Ads", Assert.Single(ads[1].Images).ImageName)));
    }
}
