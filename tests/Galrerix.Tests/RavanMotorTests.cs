/*
 * Runs the cabin-filter import through /get-pr-ravan and checks the products, their image rows and
 * the saved files it produces.
 */
namespace Galrerix.Tests;

public class RavanMotorTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task CabinFiltersAreStoredWithTheirImages()
    {
        (await site.CreateClient().GetAsync("/get-pr-ravan")).EnsureSuccessStatusCode();
        // The exact lists below hold only if this class's fixture starts with no products.
        var products = site.Db(db => db.Products.OrderBy(p => p.Id).ToList());
        // Rows in Id order: the first comes with price 850000, the second with price 0.
        Assert.Equal(new[] { "فیلتر کابین پژو 206 850000", "فیلتر کابین سمند 0" }, products.Select(p => $"{p.Name} {p.Price}"));
        // Every imported product is tied to seller agent 10, category 10 and car category 10.
        Assert.All(products, p => Assert.Equal((10, 10, 10), (p.SellerAgentId, p.ProductCategoryId, p.ProductCarCategoryId)));
        var images = site.Db(db => db.Images.Where(i => i.RelatedType == "Product").OrderBy(i => i.Id).ToList());
        // Each product gets two images, named by a product number and a running index.
        Assert.Equal(new[] { "101-1.jpg", "101-2.jpg", "102-1.jpg", "102-2.jpg" }, images.Select(i => i.ImageSrc));
        // The fourth image belongs to the second product, so images are linked in product order.
        Assert.Equal(products[1].Id, images[3].RelatedId);
        Assert.True(File.Exists(site.MediaPath("Product", "102-2.jpg")));
    }
}
