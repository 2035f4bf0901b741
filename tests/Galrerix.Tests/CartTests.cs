/*
 * Covers a signed-in user's active cart: adding and updating items against product stock, and the
 * corrections reported when stock drops after items are in the cart. It also checks the order's
 * delivery address and discount codes applied to the order total. AddProduct seeds products
 * directly through site.Db and returns the new id, which the API calls then use.
 */
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.Shop;

namespace Galrerix.Tests;

/// <summary>
/// Job 19: the cart, its corrections, the order address and discount codes.
/// </summary>
public class CartTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    /// <summary>
    /// SaveChanges runs inside the lambda so the database assigns product.Id before it is returned.
    /// The category ids are the fixed ones every seeded product uses.
    /// </summary>
    private int AddProduct(string name, int count, long price, long offPrice = 0) => site.Db(db =>
    {
        var product = new Product { Name = name, Count = count, Price = price, OffPrice = offPrice, ProductCategoryId = 1, ProductCarCategoryId = 10 };
        db.Products.Add(product);
        db.SaveChanges();
        return product.Id;
    });

    [Fact]
    public async Task CartIsCheckedAgainstStockAndLimits()
    {
        var (client, userId) = await Auth.SignedIn(site, "09120000021");
        var oil = AddProduct("روغن", 5, 1000);
        var filter = AddProduct("فیلتر", 1, 2000, 1500);

        // With 5 in stock, 10 is refused and so is 3, while 2 is accepted, so the add check is
        // stricter than stock alone.
        Assert.False((bool)(await SiteFactory.Post(client, "/api/Orders/AddToCart", new { Id = oil, Count = 10 }))["isSuccess"]);
        Assert.False((bool)(await SiteFactory.Post(client, "/api/Orders/AddToCart", new { Id = oil, Count = 3 }))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Post(client, "/api/Orders/AddToCart", new { Id = oil, Count = 2 }))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Post(client, "/api/Orders/AddToCart", new { Id = filter, Count = 1 }))["isSuccess"]);

        // Lowering stock after the items are in the cart makes the next cart read report two
        // corrections. The oil line is cut to the remaining 1, and the filter, now at 0, is
        // dropped.
        site.Db(db => { db.Products.Find(oil).Count = 1; db.Products.Find(filter).Count = 0; });
        var cart = await SiteFactory.Json(await client.GetAsync("/api/Orders/GetUserActiveCart"));
        Assert.Equal(2, cart["correctResults"].Count());
        Assert.Equal(1, (int)cart["orderItems"].Single()["count"]);

        site.Db(db => db.Products.Find(oil).Count = 5);
        Assert.True((bool)(await SiteFactory.Post(client, "/api/Orders/UpdateCart", new { Id = oil, Count = 2 }))["isSuccess"]);
        // A count of 0 is rejected by request validation with HTTP 400, while 3 gets a normal
        // reply with isSuccess false; either way the stored count stays 2.
        Assert.Equal(400, (int)(await client.PostAsJsonAsync("/api/Orders/UpdateCart", new { Id = oil, Count = 0 })).StatusCode);
        Assert.False((bool)(await SiteFactory.Post(client, "/api/Orders/UpdateCart", new { Id = oil, Count = 3 }))["isSuccess"]);
        Assert.Equal(2, site.Db(db => db.OrderItems.Single().Count));

        var orderId = site.Db(db => db.UserOrders.Single(o => o.UserId == userId).Id);
        var address = new { Id = orderId, FullName = "سارا", FullAddress = "تهران", PhoneNumber = "09120000021", PostCode = "123" };
        Assert.True((bool)(await SiteFactory.Post(client, "/api/Orders/SetOrderAddress", address))["isSuccess"]);
        // A non-existent order id is refused, and the stored name shows that only the first call
        // took effect.
        Assert.False((bool)(await SiteFactory.Post(client, "/api/Orders/SetOrderAddress", address with { Id = 999 }))["isSuccess"]);
        Assert.Equal("سارا", site.Db(db => db.UserOrders.Find(orderId).FullName));

        // The product id is what goes in cartId; once the line is gone the same call answers 404.
        Assert.True((bool)(await SiteFactory.Post(client, $"/api/Orders/DeleteOrderItem?cartId={oil}"))["isSuccess"]);
        Assert.Equal(404, (int)(await client.PostAsync($"/api/Orders/DeleteOrderItem?cartId={oil}", null)).StatusCode);
        Assert.Empty(site.Db(db => db.OrderItems.ToList()));
    }

    [Fact]
    public async Task DiscountCodes()
    {
        var (client, userId) = await Auth.SignedIn(site, "09120000022");
        var product = AddProduct("لنت", 10, 1000);
        await SiteFactory.Post(client, "/api/Orders/AddToCart", new { Id = product, Count = 2 });
        var orderId = site.Db(db => db.UserOrders.Single(o => o.UserId == userId).Id);
        site.Db(db => db.Discounts.AddRange(
            new Discount { Code = "CASH", Price = 100, DiscountPriceType = DiscountPriceType.نقدی },
            new Discount { Code = "PCT", Price = 10, DiscountPriceType = DiscountPriceType.درصدی },
            new Discount { Code = "OFF", Price = 10, IsActive = false },
            new Discount { Code = "AWARD", Price = 10, DiscountType = (DiscountType)1 },
            new Discount { Code = "BIG", Price = 10, MinPrice = 5000 }));

        // The cart holds 2 × 1000 = 2000, which every discount below works from.
        async Task<bool> Apply(string code) => (bool)(await SiteFactory.Post(client, "/api/Orders/SetOrderDiscount", new { OrderId = orderId, Code = code }))["isSuccess"];

        // Codes match regardless of case: "cash" finds CASH and takes a flat 100 off, 2000 − 100 =
        // 1900.
        Assert.True(await Apply("cash"));
        Assert.Equal(1900, site.Db(db => db.UserOrders.Find(orderId).FinalPrice));
        // Applying the same code again is refused, but a different code replaces it: PCT takes 10
        // percent of 2000, leaving 1800.
        Assert.False(await Apply("CASH"));
        Assert.True(await Apply("PCT"));
        Assert.Equal((2000, 1800), site.Db(db => { var o = db.UserOrders.Find(orderId); return (o.Price, o.FinalPrice); }));
        // Unknown, inactive, type 1 and below-minimum codes are all refused; BIG needs an order of
        // at least 5000 against this 2000.
        foreach (var refused in new[] { "NONE", "OFF", "AWARD", "BIG" })
            Assert.False(await Apply(refused));

        var cart = await SiteFactory.Json(await client.GetAsync("/api/Orders/GetUserActiveCart"));
        Assert.Equal(200, (long)cart["discountAmount"]);

        // Deactivating the applied code makes the next cart read drop the discount to 0 and report
        // that as one correction.
        site.Db(db => db.Discounts.Single(d => d.Code == "PCT").IsActive = false);
        cart = await SiteFactory.Json(await client.GetAsync("/api/Orders/GetUserActiveCart"));
        Assert.Equal((0L, 1), ((long)cart["discountAmount"], cart["correctResults"].Count()));
    }
}
