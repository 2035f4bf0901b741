/*
 * Seeds a product catalogue once and then queries the product and shop APIs for filters, sorts,
 * paging and category counts. xUnit builds the class for every test, so a static flag under a lock
 * keeps the seeding to one run. There are 17 products priced i × 1000: the even ones have a 500
 * offer, and number 17 alone is in category 10 with the "پراید" car category and seller 9. One
 * extra product is unavailable, and every product gets one image named after it.
 */
using Galrerix.Domain.Entities.Shop;
using Newtonsoft.Json.Linq;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Shop;

namespace Galrerix.Tests;

/// <summary>
/// Jobs 7 and 8: products and the shop, with their filters, sorts and page counts.
/// </summary>
public class ShopTests : IClassFixture<SiteFactory>
{
    private readonly SiteFactory _site;
    private readonly HttpClient _client;
    private static bool _seeded;

    public ShopTests(SiteFactory site)
    {
        _site = site;
        _client = site.CreateClient();
        lock (typeof(ShopTests))
        {
            // The flag is set before seeding, so a later constructor never seeds again.
            if (_seeded) return;
            _seeded = true;
            site.Db(db =>
            {
                var car = new ProductCarCategory { Name = "پراید" };
                db.ProductCarCategories.Add(car);
                // For example, i = 4 gives price 4000, offer 500 and category 1, while i = 17
                // gives price 17000, no offer and category 10.
                for (var i = 1; i <= 17; i++)
                    db.Products.Add(new Product
                    {
                        Name = "فیلتر " + i, Price = i * 1000, OffPrice = i % 2 == 0 ? 500 : 0, Count = 5, ProductCategoryId = i == 17 ? 10 : 1,
                        ProductCarCategory = i == 17 ? car : null, ProductCarCategoryId = 10, CreateDate = new DateTime(2024, 1, i), SellerAgentId = i == 17 ? 9 : 1
                    });
                // The unavailable product is in category 1, so it counts in the category total but
                // must be hidden from listings and from the single-product page.
                db.Products.Add(new Product { Name = "ناموجود", Price = 1, ProductCategoryId = 1, ProductCarCategoryId = 10, IsAvailable = false });
                db.SaveChanges();
                // The products must be saved before this point so that each Id exists for its
                // image's RelatedId.
                foreach (var product in db.Products.ToList())
                    db.Images.Add(new Image { RelatedId = product.Id, RelatedType = "Product", ImageSrc = product.Name + ".jpg" });
            });
        }
    }

    private async Task<JToken> Get(string url) => await SiteFactory.Json(await _client.GetAsync(url));

    [Fact]
    public async Task ProductApi()
    {
        var categories = await Get("/api/Product/GetProductCategories");
        Assert.Contains(categories, c => (string)c["slug"] == "cabin-filter");

        // The cabin-filter slug must find only product 17, the one seeded in category 10.
        var bySlug = await Get("/api/Product/GetProducts?categorySlug=cabin-filter");
        Assert.Equal("فیلتر 17", (string)bySlug.Single()["name"]);
        Assert.Equal("فیلتر 17.jpg", (string)bySlug[0]["images"][0]["imageSrc"]);
        Assert.Equal(new DateTime(2024, 1, 17), (DateTime)bySlug[0]["createDate"]);
        // Matching "فیلتر 1" finds products 1 and 10 to 17, which is 9.
        Assert.Equal(9, (await Get("/api/Product/GetProducts?query=فیلتر 1")).Count());

        // The offers are the 8 even products, 2 to 16, so the most expensive is 16; all 8 come
        // back with rowsCount 1, which counts pages here.
        var off = await Get("/api/Product/GetOffProduct?sortType=MostExpensive");
        Assert.Equal(1, (int)off["rowsCount"]);
        Assert.Equal("فیلتر 16", (string)off["data"][0]["name"]);
        Assert.Equal(8, off["data"].Count());
        var filtered = await Get("/api/Product/GetOffProduct?minPrice=4000&maxPrice=8000&categoryId=1&carTypeId=10&sortType=Cheapest");
        // Between 4000 and 8000, the offered products in category 1 are 4, 6 and 8, shown cheapest
        // first.
        Assert.Equal(new[] { 4000L, 6000, 8000 }, filtered["data"].Select(p => (long)p["price"]));
        // The latest-offers list is capped below the 8 offered products, at 6.
        Assert.Equal(6, (await Get("/api/Product/GetLastOffProduct")).Count());
    }

    [Fact]
    public async Task ShopApi()
    {
        var categories = await Get("/api/Shop/Categories");
        // Category 1 holds products 1 to 16 plus the unavailable one, so its count is 17.
        Assert.Equal(17, (int)categories.Single(c => (int)c["id"] == 1)["count"]);
        Assert.Contains(await Get("/api/Shop/GetCarCategory"), c => (string)c["name"] == "پراید");

        var page1 = await Get("/api/Shop/GetProduct?sortType=Newest");
        // 17 available products make 2 pages; the page holds 16 products, since the second has
        // exactly one.
        Assert.Equal(2, (int)page1["rowsCount"]);
        Assert.Equal("فیلتر 17", (string)page1["data"][0]["name"]);
        Assert.Equal("فیلتر 17.jpg", (string)page1["data"][0]["image"]);
        var page2 = await Get("/api/Shop/GetProduct?sortType=Newest&page=2");
        // Newest first puts product 17 on page 1, and product 1 is alone on page 2; the
        // unavailable product doesn't appear there.
        Assert.Equal("فیلتر 1", (string)page2["data"].Single()["name"]);
        var filtered = await Get("/api/Shop/GetProduct?query=فیلتر&minPrice=2000&maxPrice=3000&categoryId=1&carTypeId=10&sortType=MostExpensive");
        // The 2000 to 3000 range keeps products 2 and 3, shown most expensive first.
        Assert.Equal(new[] { 3000L, 2000 }, filtered["data"].Select(p => (long)p["price"]));

        // The packages list must return only product 17.
        Assert.Equal("فیلتر 17", (string)(await Get("/api/Shop/GetPackages")).Single()["name"]);
        var id = _site.Db(db => db.Products.Single(p => p.Name == "فیلتر 3").Id);
        Assert.Equal(3000, (long)(await Get($"/api/Shop/GetSingleProduct?id={id}"))["price"]);
        var hidden = _site.Db(db => db.Products.Single(p => !p.IsAvailable).Id);
        // The unavailable product's page must answer 404, not its data.
        Assert.Equal(404, (int)(await _client.GetAsync($"/api/Shop/GetSingleProduct?id={hidden}")).StatusCode);
        // Suggestions match the same 9 products as the query search above.
        Assert.Equal(9, (await Get("/api/Shop/GetSearchSuggest?query=فیلتر 1")).Count());
    }
}
