/*
 * Integration tests drive the running site through the shared SiteFactory fixture, using its HTTP
 * clients, its Db helper and its media folder paths. Most tests first show that an anonymous
 * client is refused or changes nothing, then repeat the call with the client from Auth.Admin. The
 * fixture and its database are shared by every test in the class, so checks look only for the rows
 * and files a test created itself.
 */
using System.Net.Http.Json;
using Galrerix.Domain.Entities.Problems;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using Quartz;
using RalroVan.Domain.Entities.Ads;
using RalroVan.Persistence.Context;
using SkiaSharp;

namespace Galrerix.Tests;

/// <summary>
/// Jobs 10, 13 and 29: forms with files, problem reports, the admin and the site tools.
/// </summary>
public class SiteToolsTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task ExhibitionRequestStoresTheLicence()
    {
        var cityId = site.Db(db => TestData.AddCatalogue(db, "تبریز").CityId);
        var fields = new Dictionary<string, string>
        {
            ["Name"] = "رضا", ["Family"] = "کریمی", ["ExhibitionName"] = "نمایشگاه", ["CityId"] = cityId.ToString(),
            ["Address"] = "خیابان", ["Phone"] = "0411000", ["Mobile"] = "09140000000"
        };
        var client = site.CreateClient();
        // The first post carries no DocImage file and must get 400; the later Single() call relies
        // on that rejected post having stored no row.
        Assert.Equal(400, (int)(await client.PostAsync("/api/Exhibitions/ExhibitionRequest", TestData.Form(fields))).StatusCode);

        var reply = await SiteFactory.Json(await client.PostAsync("/api/Exhibitions/ExhibitionRequest", TestData.Form(fields, "DocImage")));
        Assert.True((bool)reply["isSuccess"]);
        var request = site.Db(db => db.ExhibitionRequests.Single());
        Assert.False(request.IsConfirm);
        // The saved licence file must equal a freshly encoded Png() byte for byte, so both
        // encodings have to produce the same bytes.
        Assert.Equal(TestData.Png(), File.ReadAllBytes(site.MediaPath("ExhibitionDoc", request.DocImage)));
    }

    [Fact]
    public async Task AdminReadsProblemsWithTheCookie()
    {
        // Redirects are off so the anonymous read's 401 is seen as sent, not replaced by the
        // response of a followed redirect.
        var client = site.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
        var reply = await SiteFactory.Json(await client.PostAsJsonAsync("/api/Problem/SubmitProblem", new Problem { Description = "صفحه باز نمی شود" }));
        Assert.True((bool)reply["isSuccess"]);
        Assert.Equal(401, (int)(await client.GetAsync("/api/Problem/GetAllProblems")).StatusCode);

        var problems = await SiteFactory.Json(await (await Auth.Admin(site)).GetAsync("/api/Problem/GetAllProblems"));
        Assert.Equal("صفحه باز نمی شود", (string)problems.Single()["description"]);
    }

    [Fact]
    public void CronJobsAreScheduledFromSettings()
    {
        var quartz = site.Services.GetRequiredService<IOptions<QuartzOptions>>().Value;
        var config = site.Services.GetRequiredService<IConfiguration>();
        Assert.Equal(5, quartz.JobDetails.Count);
        // The cast throws if any trigger is not a cron trigger; each cron string must match the
        // setting named after its job.
        foreach (var trigger in quartz.Triggers.Cast<ICronTrigger>())
            Assert.Equal(config["CronJobs:" + trigger.JobKey.Name], trigger.CronExpressionString);
        // The two ad-expiry jobs must be configured with different schedules.
        Assert.NotEqual(config["CronJobs:RemoveExpireInstantAd"], config["CronJobs:RemoveExpireLadderAd"]);
    }

    [Fact]
    public async Task AddRoleMakesTheSiteUserASeller()
    {
        await site.CreateClient().GetAsync("/add-role");
        // The anonymous call must leave the site user without any role.
        Assert.False(site.Db(db => db.UserRoles.Any(r => r.UserId == DataBaseContext.SiteUserId)));
        (await (await Auth.Admin(site)).GetAsync("/add-role")).EnsureSuccessStatusCode();
        Assert.True(site.Db(db => db.UserRoles.Any(r => r.UserId == DataBaseContext.SiteUserId && r.RoleId == "2")));
    }

    [Fact]
    public async Task CompressSavesWatermarkedImagesAndDivarAdsAreRemoved()
    {
        // Files left by earlier tests are recorded so that exactly one new image can be picked out
        // after the upload.
        var before = Directory.Exists(site.MediaPath("Ads", "")) ? Directory.GetFiles(site.MediaPath("Ads", "")) : [];
        var response = await site.CreateClient().PostAsync("/compress", TestData.Form(new(), "files"));
        response.EnsureSuccessStatusCode();
        var saved = Directory.GetFiles(site.MediaPath("Ads", "")).Except(before).Single();
        Assert.EndsWith(".jpg", saved);
        using (var image = SKBitmap.Decode(saved))
        {
            Assert.Equal(200, image.Width);
            // The source PNG is uniform with red 30, so a pixel with red above 150 can only come
            // from something drawn over it.
            Assert.Contains(image.Pixels, pixel => pixel.Red > 150);
        }

        var name = Path.GetFileName(saved);
        site.Db(db =>
        {
            var c = TestData.AddCatalogue(db, "اهواز");
            var divar = TestData.Ad(c, "دیوار");
            divar.AdType = AdType.Divar;
            divar.Images = new() { new AdImage { ImageName = name } };
            db.Ads.AddRange(divar, TestData.Ad(c, "عادی"));
        });
        // Anonymous removal must delete nothing, leaving both ads in place.
        await site.CreateClient().GetAsync("/rm-ads-divar");
        Assert.Equal(2, site.Db(db => db.Ads.Count()));
        // The admin call removes only the Divar ad, reports a count of 1, and deletes that ad's
        // image file.
        Assert.Equal("data removed 1", await (await Auth.Admin(site)).GetStringAsync("/rm-ads-divar"));
        Assert.False(File.Exists(saved));
        Assert.Equal(new[] { "عادی" }, site.Db(db => db.Ads.Select(a => a.Title).ToList()));
    }
}
