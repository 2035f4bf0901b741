/*
 * Runs the latest-news import through /ns and through GetLastNewsJob and checks that one item is
 * stored however often it runs and that its image file is saved. It also checks that only an
 * admin's /rm-news clears the item.
 */
using Galrerix.WebSite.CronJobs;

namespace Galrerix.Tests;

public class DonyayeKhodroTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task LatestNewsIsStoredOnceAndRemovedByRmNews()
    {
        var client = site.CreateClient();
        var json = await SiteFactory.Json(await client.GetAsync("/ns"));
        Assert.Equal("new peugeot prices", (string)json["name"]);
        (await client.GetAsync("/ns")).EnsureSuccessStatusCode();
        await site.RunJob<GetLastNewsJob>();
        var news = site.Db(db => Assert.Single(db.Newses.ToList()));
        Assert.Equal(("new-peugeot-prices", "new-peugeot-prices.jpg", "<p>قیمت کارخانه ای محصولات پژو اعلام شد.</p>"), (news.Href, news.FeatureImage, news.Body));
        Assert.True(File.Exists(site.MediaPath("News", "new-peugeot-prices.jpg")));

        await client.GetAsync("/rm-news");
        Assert.Equal(1, site.Db(db => db.Newses.Count()));
        (await (await Auth.Admin(site)).GetAsync("/rm-news")).EnsureSuccessStatusCode();
        Assert.Equal(0, site.Db(db => db.Newses.Count()));
        // Two runs after clearing still leave a single row, so the import skips an item already
        // stored.
        await site.RunJob<GetLastNewsJob>();
        await site.RunJob<GetLastNewsJob>();
        Assert.Equal("new-peugeot-prices", site.Db(db => Assert.Single(db.Newses.ToList())).Href);
    }
}
