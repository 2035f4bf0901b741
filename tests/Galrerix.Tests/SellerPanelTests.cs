/*
 * Walks a seller's panel over /api/Seller. The test signs in a Seller and a plain user, then seeds
 * a SellerAgent with one product of its own and one belonging to agent 1. Every edit must succeed
 * on the seller's own product and fail on the other or on a zero value, and the row is then read
 * back to check all fields at once. The test goes on to the profile upload, multipart product
 * create, edit with image replacement, and removal.
 */
using System.Net.Http.Json;
using Galrerix.Domain.Entities.Sellers;
using RalroVan.Domain.Entities.Media;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.Shop;

namespace Galrerix.Tests;

/// <summary>
/// Job 22: a seller's panel, on the products of the seller agent the test makes.
/// </summary>
public class SellerPanelTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task SellerManagesOwnProducts()
    {
        // The "Seller" role lets this client call the panel; the second user has no role and is
        // used for the 403 check.
        var (client, userId) = await Auth.SignedIn(site, "09120000031", "Seller");
        var (notSeller, _) = await Auth.SignedIn(site, "09120000032");
        var (mine, others) = site.Db(db =>
        {
            // The agent must be saved first so its Id exists for the product's SellerAgentId.
            var agent = new SellerAgent { UserAppId = userId };
            db.SellerAgents.Add(agent);
            db.SaveChanges();
            var mine = new Product { Name = "روغن من", Price = 100, Count = 3, SellerAgentId = agent.Id, ProductCategoryId = 1, ProductCarCategoryId = 10 };
            var others = new Product { Name = "دیگری", Price = 100, Count = 3, SellerAgentId = 1, ProductCategoryId = 1, ProductCarCategoryId = 10 };
            db.Products.AddRange(mine, others);
            db.SaveChanges();
            db.Images.Add(new Image { RelatedId = mine.Id, RelatedType = "Product", ImageSrc = "m.jpg" });
            // The image and the finished order are added after the last SaveChanges, yet the reads
            // below expect them ("m.jpg" and the final order), so site.Db must persist them.
            db.UserOrders.Add(new UserOrder { UserId = userId, IsFinally = true, OrderItems = new List<OrderItem> { new() { ProductId = mine.Id, Count = 1 } } });
            return (mine.Id, others.Id);
        });
        Assert.Equal(403, (int)(await notSeller.GetAsync("/api/Seller/GetProduct")).StatusCode);

        var products = await SiteFactory.Json(await client.GetAsync("/api/Seller/GetProduct"));
        // rowsCount 1 shows only the seller's own product is listed, with its image under "image".
        Assert.Equal((1, "m.jpg"), ((int)products["rowsCount"], (string)products["data"].Single()["image"]));
        Assert.Equal(mine, (int)(await SiteFactory.Json(await client.GetAsync("/api/Seller/getUserFinalOrders")))[0]["orderItems"][0]["productId"]);

        // Posts JSON to a panel action and returns its isSuccess.
        async Task<bool> Post(string action, object body) =>
            (bool)(await SiteFactory.Json(await client.PostAsJsonAsync("/api/Seller/" + action, body)))["isSuccess"];

        // Both price fields accept 250, reject 0 and reject another agent's product; the last
        // accepted value, 250, is what must be stored.
        foreach (var action in new[] { "EditPrice", "EditCooperationPrice" })
        {
            Assert.True(await Post(action, new { Id = mine, Price = 250 }));
            Assert.False(await Post(action, new { Id = mine, Price = 0 }));
            Assert.False(await Post(action, new { Id = others, Price = 250 }));
        }
        // Count and LimitOrder follow the same rule with 7.
        foreach (var action in new[] { "EditCount", "EditLimitOrder" })
        {
            Assert.True(await Post(action, new { Id = mine, Count = 7 }));
            Assert.False(await Post(action, new { Id = mine, Count = 0 }));
            Assert.False(await Post(action, new { Id = others, Count = 7 }));
        }
        // SetOffer takes its values from the query string, and another agent's product is refused.
        Assert.True((bool)(await SiteFactory.Post(client, $"/api/Seller/SetOffer?productId={mine}&offPrice=200"))["isSuccess"]);
        Assert.False((bool)(await SiteFactory.Post(client, $"/api/Seller/SetOffer?productId={others}&offPrice=200"))["isSuccess"]);
        Assert.True(await Post("EditStatus", new { Id = mine, Status = false }));
        var edited = site.Db(db => db.Products.Find(mine));
        // One tuple checks every edited field: price 250, cooperation price 250, count 7, order
        // limit 7, offer 200, and unavailable.
        Assert.Equal((250L, 250L, 7, 7, 200L, false), (edited.Price, edited.CooperationPrice, edited.Count, edited.LimitOrder, edited.OffPrice, edited.IsAvailable));
        // With count set to 0, making the product available again must fail.
        site.Db(db => db.Products.Find(mine).Count = 0);
        Assert.False(await Post("EditStatus", new { Id = mine, Status = true }));

        // TestData.Form builds a multipart body with the given fields and a file under DocImages,
        // which must be stored as a "sellerAgent" image.
        var profile = TestData.Form(new() { ["ShopName"] = "فروشگاه من", ["Shaba"] = "IR01" }, "DocImages");
        Assert.True((bool)(await SiteFactory.Json(await client.PostAsync("/api/Seller/EditSellerProfile", profile)))["isSuccess"]);
        Assert.Equal("فروشگاه من", site.Db(db => db.SellerAgents.Single(a => a.UserAppId == userId).ShopName));
        Assert.True(site.Db(db => db.Images.Any(i => i.RelatedType == "sellerAgent")));

        // The indexed names bind a list of images: Images[0] is marked default, and files are sent
        // under Images[0].ImageName and Images[1].ImageName.
        var fields = new Dictionary<string, string> { ["Name"] = "فیلتر هوا", ["Description"] = "اصلی", ["Price"] = "300", ["CooperationPrice"] = "250",
            ["ProductCategoryId"] = "1", ["ProductCarCategoryId"] = "10", ["Images[0].IsDefaultImage"] = "true" };
        // The create call must store two image rows and write the first file to the Product media
        // folder.
        Assert.True((bool)(await SiteFactory.Json(await client.PostAsync("/api/Seller/CreateProduct", TestData.Form(fields, "Images[0].ImageName", "Images[1].ImageName"))))["isSuccess"]);
        var created = site.Db(db => db.Products.Single(p => p.Name == "فیلتر هوا").Id);
        var createdImages = site.Db(db => db.Images.Where(i => i.RelatedId == created && i.RelatedType == "Product").OrderBy(i => i.Id).ToList());
        Assert.Equal(2, createdImages.Count);
        Assert.True(File.Exists(site.MediaPath("Product", createdImages[0].ImageSrc)));

        // Stock fields are changed directly in the database so the edit below can prove it leaves
        // them, and CreateDate, untouched.
        var stock = site.Db(db =>
        {
            var p = db.Products.Find(created);
            (p.Count, p.OffPrice, p.LimitOrder, p.IsAvailable) = (4, 200, 6, false);
            return (p.Count, p.OffPrice, p.LimitOrder, p.IsAvailable, p.CreateDate);
        });
        // The edit keeps the first image by its Id, leaves out the second and adds one new file.
        var edit = new Dictionary<string, string>(fields) { ["Id"] = created.ToString(), ["Name"] = "فیلتر هوای نو", ["Images[0].Id"] = createdImages[0].Id.ToString(),
            ["NewImages[0].Order"] = "1" };
        // The same edit aimed at another agent's product must fail; new(edit) copies the fields so
        // edit itself stays unchanged.
        Assert.False((bool)(await SiteFactory.Json(await client.PostAsync("/api/Seller/EditProduct", TestData.Form(new(edit) { ["Id"] = others.ToString() }))))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Json(await client.PostAsync("/api/Seller/EditProduct", TestData.Form(edit, "NewImages[0].ImageName"))))["isSuccess"]);
        var images = site.Db(db => db.Images.Where(i => i.RelatedId == created && i.RelatedType == "Product").Select(i => i.ImageSrc).ToList());
        // The count stays 2: the kept image plus the new one, while the left-out image's file is
        // deleted.
        Assert.Equal(2, images.Count);
        Assert.Contains(createdImages[0].ImageSrc, images);
        Assert.False(File.Exists(site.MediaPath("Product", createdImages[1].ImageSrc)));
        var product = site.Db(db => db.Products.Find(created));
        // Only the name may change; the stock tuple and CreateDate must match what was set before
        // the edit.
        Assert.Equal(("فیلتر هوای نو", stock), (product.Name, (product.Count, product.OffPrice, product.LimitOrder, product.IsAvailable, product.CreateDate)));

        Assert.False(await Post("RemoveProduct", new { Id = others }));
        Assert.True(await Post("RemoveProduct", new { Id = created }));
        // Removing a product also removes its image rows.
        Assert.False(site.Db(db => db.Products.Any(p => p.Id == created) || db.Images.Any(i => i.RelatedId == created && i.RelatedType == "Product")));
    }
}
