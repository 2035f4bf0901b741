/*
 * Seeds three ads whose instant and ladder promotions end an hour before or after now. It runs the
 * two expiry jobs one after the other and reads each ad's promotion state back as a two-letter
 * code.
 */
using Galrerix.WebSite.CronJobs;
using RalroVan.Domain.Entities.Ads;

namespace Galrerix.Tests;

public class ExpireAdTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    private string Promotions() => string.Join(" ", site.Db(db => db.Ads.OrderBy(a => a.Id).ToList())
        .Select(a => $"{(a.IsInstant && a.InstantExpireTime != null ? "I" : "-")}{(a.LadderTime != null && a.LadderExpireTime != null ? "L" : "-")}"));

    [Fact]
    public async Task OnlyAcceptedAdsWhoseTimeHasPassedLoseTheirPromotion()
    {
        site.Db(db =>
        {
            var c = TestData.AddCatalogue(db);
            foreach (var (status, until) in new[] { (AdStatus.Accepted, -1), (AdStatus.Accepted, 1), (AdStatus.Pending, -1) })
            {
                var ad = TestData.Ad(c, status: status);
                (ad.IsInstant, ad.InstantExpireTime, ad.LadderTime, ad.LadderExpireTime) = (true, DateTime.Now.AddHours(until), DateTime.Now.AddDays(-2), DateTime.Now.AddHours(until));
                db.Ads.Add(ad);
            }
        });
        await site.RunJob<RemoveExpireInstantAd>();
        Assert.Equal("-L IL IL", Promotions());
        await site.RunJob<RemoveExpireLadderAd>();
        Assert.Equal("-- IL IL", Promotions());
    }
}
