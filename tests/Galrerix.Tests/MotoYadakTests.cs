/*
 * Runs the product import from /get-pr, which stores in-stock oils at a marked-up price with their
 * images, then /set-pr-limit. It finally checks that only an admin's /rm-pr deletes the products.
 */
namespace Galrerix.Tests;

public class MotoYadakTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task InStockOilsAreStoredAtFivePercentMoreWithImages()
    {
        var client = site.CreateClient();
        (await client.GetAsync("/get-pr")).EnsureSuccessStatusCode();
        var product = site.Db(db => Assert.Single(db.Products.ToList()));
        // Five percent over 1,200,000 gives 1,200,000 × 1.05 = 1,260,000.
        Assert.Equal(("روغن موتور 5W30 چهار لیتری", 1260000L, 1, 1, 10),
            (product.Name, product.Price, product.SellerAgentId, product.ProductCategoryId, product.ProductCarCategoryId));
        var images = site.Db(db => db.Images.Where(i => i.RelatedType == "Product" && i.RelatedId == product.Id).OrderBy(i => i.Id).ToList());
        Assert.Equal(new[] { "oil-5w30-1.jpg True", "oil-5w30-2.jpg False" }, images.Select(i => $"{i.ImageSrc} {i.IsFeatureImage}"));
        Assert.True(File.Exists(site.MediaPath("Product", "oil-5w30-2.jpg")));

        (await client.GetAsync("/set-pr-limit")).EnsureSuccessStatusCode();
        Assert.Equal(10, site.Db(db => db.Products.Single().LimitOrder));
        // Without an admin token this call leaves the product in place, whatever status it
        // returns.
        await client.GetAsync("/rm-pr");
        Assert.Equal(1, site.Db(db => db.Products.Count()));
        (await (await Auth.Admin(site)).GetAsync("/rm-pr")).EnsureSuccessStatusCode();
        Assert.Equal(0, site.Db(db => db.Products.Count()));
    }
}
