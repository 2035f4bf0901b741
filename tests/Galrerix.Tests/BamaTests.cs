/*
 * Drives the site's car-review import endpoints and the price cron job, then reads the database
 * through site.Db to check what was stored. The first fact calls /bama-ct, then /tsts, then /cb in
 * that order, because each step's expected counts build on the rows the step before it left. The
 * second fact seeds an old price list and runs the job to replace it. It then checks that a run
 * which fails part-way leaves the replaced list untouched.
 */
using Galrerix.WebSite.CronJobs;
using Microsoft.EntityFrameworkCore;
using RalroVan.Domain.Entities.CarPrice;

namespace Galrerix.Tests;

public class BamaTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task ReviewsAreStoredByBamaCtAndTstsAndClearedByCb()
    {
        var client = site.CreateClient();
        (await client.GetAsync("/bama-ct")).EnsureSuccessStatusCode();
        // Assert.Single inside the lambda checks that the import made exactly one category and
        // returns it for the comparisons that follow.
        var category = site.Db(db => Assert.Single(db.CarInspectionCategories.ToList()));
        Assert.Equal(("مزدا", "Mazda", "mazda-logo.png", "mazda.jpg"), (category.Name, category.EnglishName, category.LogoImage, category.Image));
        Assert.True(File.Exists(site.MediaPath("CarInspectionCategory", "mazda-logo.png")) && File.Exists(site.MediaPath("CarInspection", "mazda.jpg")));

        var review = site.Db(db => Assert.Single(db.CarInspections.Include(c => c.CarInspectionImages)
            .Include(c => c.CarPropertyTitles).ThenInclude(t => t.CarPropertyItems).ToList()));
        Assert.Equal(("مزدا 3", "مزدا 3 مدل 2020", category.Id), (review.ShortName, review.Title, review.CarInspectionCategoryId));
        Assert.Equal("8 7 9 6 5", string.Join(" ", review.DrivingAndTechnicalPerformance, review.AppearanceDesign, review.CabinAndFacilities, review.ValueVsPrice, review.Quality));
        // Each advantage and disadvantage is stored followed by " ,", so the trailing separator is
        // part of the expected string.
        Assert.Equal(("فرمان دقیق ,کابین ساکت ,", "قیمت بالا ,"), (review.Advantages, review.Disadvantages));
        Assert.Equal(new[] { "موتور: حجم موتور=2000 سی سی توربو=ندارد", "امکانات: سانروف=دارد" }, review.CarPropertyTitles.OrderBy(t => t.Id)
            .Select(t => t.Title + ": " + string.Join(" ", t.CarPropertyItems.OrderBy(i => i.Id).Select(i => i.Title + "=" + i.Value))));
        Assert.Equal(new[] { "mazda3-front.jpg", "mazda3-cabin.jpg" }, review.CarInspectionImages.OrderBy(i => i.Id).Select(i => i.ImageName));
        Assert.True(File.Exists(site.MediaPath("CarInspectionImage", "mazda3-cabin.jpg")));

        (await client.GetAsync("/tsts")).EnsureSuccessStatusCode();
        // /tsts adds a second review with the same title and category rather than updating the
        // first. Its two property titles take the title count from 2 to 4.
        var reviews = site.Db(db => db.CarInspections.OrderBy(c => c.Id).ToList());
        Assert.Equal(new[] { "مزدا 3 مدل 2020", "مزدا 3 مدل 2020" }, reviews.Select(r => r.Title));
        Assert.Equal((category.Id, 4), (reviews[1].CarInspectionCategoryId, site.Db(db => db.CarPropertyTitles.Count())));

        // Without an admin token /cb removes nothing; its status is not checked, only that both
        // reviews remain.
        await client.GetAsync("/cb");
        Assert.Equal(2, site.Db(db => db.CarInspections.Count()));
        (await (await Auth.Admin(site)).GetAsync("/cb")).EnsureSuccessStatusCode();
        Assert.Equal(0, site.Db(db => db.CarInspectionCategories.Count() + db.CarInspections.Count() + db.CarInspectionImages.Count()
            + db.CarPropertyTitles.Count() + db.CarPropertyItems.Count()));
    }

    [Fact]
    public async Task BamaPriceJobReplacesThePriceList()
    {
        site.Db(db => db.CarPrices.Add(new CarPrice { Title = "قدیمی", CarPriceItems = new() { new CarPriceItem { Name = "قدیمی" } } }));
        await site.RunJob<BamaPriceJob>();
        var prices = site.Db(db => db.CarPrices.Include(p => p.CarPriceItems).OrderBy(p => p.Id).ToList());
        // The two brands come in page order with 2 and 1 items, so 3 items in all, and the seeded
        // old price and its item are gone.
        Assert.Equal(new[] { "پژو icon-peugeot 2", "مزدا icon-mazda 1" }, prices.Select(p => $"{p.Title} {p.IconName} {p.CarPriceItems.Count}"));
        var item = prices[0].CarPriceItems.OrderBy(i => i.Id).First();
        Assert.Equal("پژو 206|تیپ 2|1402|۶۵۰٬۰۰۰٬۰۰۰|۲٪|price-up|بازار",
            string.Join("|", item.Name, item.Model, item.Date, item.Price, item.PricePercent, item.PriceStatus, item.PriceType));
        Assert.Equal(3, site.Db(db => db.CarPriceItems.Count()));

        // A changed page that breaks the list after its first brand leaves the stored prices as they were.
        var page = Stubs.Bama.PriceList;
        // The job must throw on this page. The finally block restores the shared page so later job
        // runs in this fixture read the original list even when the assertion fails.
        Stubs.Bama.PriceList = page.Replace("<h2>مزدا</h2>", "");
        try
        {
            await Assert.ThrowsAnyAsync<Exception>(() => site.RunJob<BamaPriceJob>());
        }
        finally
        {
            Stubs.Bama.PriceList = page;
        }
        Assert.Equal(3, site.Db(db => db.CarPriceItems.Count()));
    }
}
