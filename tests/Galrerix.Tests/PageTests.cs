/*
 * Drives the site's MVC pages through the fixture's in-memory client: plain GETs check that pages
 * answer, Submit posts forms with the token scraped from their page, and site.Db reads back what
 * each post stored. Admin pages use the client from Auth.Admin, and the rest use an anonymous
 * client. All tests in the class share one SiteFactory, so each test finds its rows by its own
 * codes and names (OFF10, the product names) rather than by counting rows.
 */
using System.Net;
using System.Text.RegularExpressions;
using RalroVan.Domain.Entities.Discounts;

namespace Galrerix.Tests;

public class PageTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task PagesAnswer()
    {
        var client = site.CreateClient();
        var admin = await Auth.Admin(site);
        // The StartsWith test is case-sensitive but matches both "/Admincp" and "/AdminCP/..."
        // because they share the "/Admin" prefix, so those go to the admin client; "/", "/image"
        // and "/r-a-admin" go to the anonymous one.
        foreach (var url in new[] { "/", "/Home/Error", "/image", "/r-a-admin", "/Admincp", "/AdminCP/Discount", "/AdminCP/Discount/Create",
                     "/AdminCP/Price", "/AdminCP/Products/Create" })
        {
            var response = await (url.StartsWith("/Admin") ? admin : client).GetAsync(url);
            // On failure the message carries the URL and the response body, so a server error page
            // shows up in the test output.
            Assert.True(response.StatusCode == HttpStatusCode.OK, url + ": " + await response.Content.ReadAsStringAsync());
        }
        // The anonymous client follows redirects, and RequestMessage is the last request sent, so
        // this proves the price page sends a signed-out visitor to the sign-in page.
        Assert.Equal("/r-a-admin", (await client.GetAsync("/AdminCP/Price")).RequestMessage.RequestUri.AbsolutePath);
        // The same page shows the success text or the failure text, chosen only by the Status
        // query value.
        Assert.Contains("پرداخت با موفقیت انجام شد", await client.GetStringAsync("/PaymentStatus?Status=true&Url=/"));
        Assert.Contains("پرداخت ناموفق بود", await client.GetStringAsync("/PaymentStatus?Status=false&Url=/"));
    }

    [Fact]
    public async Task ImageUploadIsWatermarked()
    {
        // The upload form is posted with no other fields, only a PNG under "files".
        await Submit(site.CreateClient(), "/image", "/image", new(), "files");
        // A PNG goes in and exactly one .jpg must come out in the Ads3 media folder; the watermark
        // itself isn't inspected.
        Assert.Single(Directory.GetFiles(site.MediaPath("Ads3", ""), "*.jpg"));
    }

    [Fact]
    public async Task AdminSignsIn()
    {
        var client = site.CreateClient();
        // The GET to /set-admin comes before any sign-in attempt, and the successful sign-in below
        // with adminad depends on the state it leaves.
        await client.GetAsync("/set-admin");
        // A wrong password must re-render the form with the error text rather than fail the
        // request.
        var page = await Submit(client, "/r-a-admin", "/r-a-admin", new() { ["UserName"] = "adminad", ["Password"] = "wrong" });
        Assert.Contains("نام کاربری یا کلمه عبور اشتباه است", page);
        // The returnUrl must come back percent-encoded in the form's action, so the next post
        // carries it through the sign-in.
        var action = "/r-a-admin?returnUrl=%2FAdminCP%2FPrice";
        Assert.Contains($"action=\"{action}\"", await client.GetStringAsync("/r-a-admin?returnUrl=/AdminCP/Price"));
        // Posting to that action and following the redirect must land on the price page, whose
        // title is checked, so returnUrl was honoured.
        page = await Submit(client, "/r-a-admin", action, new() { ["UserName"] = "adminad", ["Password"] = "<ADMIN_PASSWORD>" });
        Assert.Contains("<title>قیمت ها</title>", page);
    }

    [Fact]
    public async Task AdminManagesDiscounts()
    {
        var client = await Auth.Admin(site);
        // DiscountPriceType "1" is the form value that the edit check below expects to read back
        // as DiscountPriceType.درصدی.
        var fields = new Dictionary<string, string>
        {
            ["Title"] = "تخفیف", ["DiscountType"] = "0", ["DiscountPriceType"] = "1", ["Price"] = "10", ["Code"] = "OFF10",
            ["MinPrice"] = "100", ["IsActive"] = "true", ["Count"] = "5"
        };
        // The create post follows its redirect, so the list page it ends on must show the new
        // code.
        Assert.Contains("OFF10", await Submit(client, "/AdminCP/Discount/Create", "/AdminCP/Discount/Create", fields));
        // Code OFF10 is unique within this fixture, so Single finds the new row's id.
        var id = site.Db(db => db.Discounts.Single(d => d.Code == "OFF10").Id);

        // The edit reuses the create fields with Id added, so every field not changed here is
        // posted again unchanged.
        fields["Id"] = id.ToString();
        fields["Title"] = "تخفیف تازه";
        fields["Price"] = "20";
        // Only Title and Price change: "تخفیف تازه" and 20 must be stored while the price type
        // stays as created.
        await Submit(client, $"/AdminCP/Discount/Edit/{id}", $"/AdminCP/Discount/Edit/{id}", fields);
        site.Db(db => Assert.Equal(("تخفیف تازه", 20L, DiscountPriceType.درصدی),
            db.Discounts.Where(d => d.Id == id).Select(d => ValueTuple.Create(d.Title, d.Price, d.DiscountPriceType)).Single()));

        // The delete action has no form page of its own, so the token is taken from the discount
        // list page and posted to Delete.
        await Submit(client, "/AdminCP/Discount", $"/AdminCP/Discount/Delete/{id}", new());
        site.Db(db => Assert.False(db.Discounts.Any(d => d.Id == id)));
    }

    [Fact]
    public async Task AdminSavesPrices()
    {
        var client = await Auth.Admin(site);
        // Row Id 1 of Units holds these prices; only Register, LadderPrice and InstantPrice are
        // read back, e.g. Register 5 and LadderPrice 70000.
        await Submit(client, "/AdminCP/Price", "/AdminCP/Price", new()
        {
            ["Id"] = "1", ["InvitedUser"] = "2", ["BuyRequest"] = "3", ["SellRequest"] = "4", ["Register"] = "5", ["AdPrice"] = "6",
            ["LadderPrice"] = "70000", ["InstantPrice"] = "80000"
        });
        site.Db(db => Assert.Equal((5, 70000L, 80000L),
            db.Units.Where(u => u.Id == 1).Select(u => ValueTuple.Create(u.Register, u.LadderPrice, u.InstantPrice)).Single()));
    }

    [Fact]
    public async Task AdminManagesProducts()
    {
        var client = await Auth.Admin(site);
        // Category 1 and car category 10 are the ids the other test classes also use for products.
        var fields = new Dictionary<string, string>
        {
            ["Name"] = "روغن تست", ["ShortDescription"] = "کوتاه", ["Description"] = "بلند", ["Price"] = "500",
            ["ProductCategoryId"] = "1", ["ProductCarCategoryId"] = "10"
        };
        // One PNG is sent under "Images", so exactly one image row must be linked to the new
        // product.
        await Submit(client, "/AdminCP/Products/Create", "/AdminCP/Products/Create", fields, "Images");
        // Single inside the projection fails the test if the product ever has more than one image
        // row.
        var (id, first) = site.Db(db => db.Products.Where(p => p.Name == "روغن تست").Select(p => ValueTuple.Create(p.Id,
            db.Images.Single(i => i.RelatedId == p.Id && i.RelatedType == "Product").ImageSrc)).Single());
        // The stored file name must point to a real file under the Product media folder.
        Assert.True(File.Exists(site.MediaPath("Product", first)));
        // Both the admin index and the edit page must render the image under its /Media/Product
        // path.
        Assert.Contains("/Media/Product/" + first, await client.GetStringAsync("/Admincp"));
        Assert.Contains("/Media/Product/" + first, await client.GetStringAsync($"/AdminCP/Products/Edit/{id}"));

        fields["Id"] = id.ToString();
        fields["Name"] = "روغن تازه";
        // Posting the edit with a new file replaces the image: afterwards Single still finds one
        // row, the first file is gone and the second exists.
        await Submit(client, $"/AdminCP/Products/Edit/{id}", $"/AdminCP/Products/Edit/{id}", fields, "Images");
        var second = site.Db(db => db.Images.Single(i => i.RelatedId == id && i.RelatedType == "Product").ImageSrc);
        Assert.Equal("روغن تازه", site.Db(db => db.Products.Find(id).Name));
        // Razor encodes non-ASCII text as entities, so the page is decoded before searching for
        // the new name.
        Assert.Contains("روغن تازه", WebUtility.HtmlDecode(await client.GetStringAsync($"/AdminCP/Products/Details/{id}")));
        Assert.False(File.Exists(site.MediaPath("Product", first)));
        Assert.True(File.Exists(site.MediaPath("Product", second)));

        // As with discounts, the token comes from a listing page, here /Admincp, and the post goes
        // to the Delete action.
        await Submit(client, "/Admincp", $"/AdminCP/Products/Delete/{id}", new());
        // Deleting a product must remove both its row and every image row linked to it.
        site.Db(db => Assert.False(db.Products.Any(p => p.Id == id) || db.Images.Any(i => i.RelatedId == id && i.RelatedType == "Product")));
        Assert.False(File.Exists(site.MediaPath("Product", second)));
    }

    /// <summary>
    /// Posts the form of the page with its antiforgery token (and a PNG under fileField) and gives the decoded page it ends on.
    /// </summary>
    static async Task<string> Submit(HttpClient client, string page, string action, Dictionary<string, string> fields, string fileField = null)
    {
        // Getting the page with the same client first also gives it the antiforgery cookie, which
        // must match the scraped token for the post to pass.
        var html = await client.GetStringAsync(page);
        var form = new MultipartFormDataContent
        {
            { new StringContent(Regex.Match(html, "__RequestVerificationToken[^>]*value=\"([^\"]+)\"").Groups[1].Value), "__RequestVerificationToken" }
        };
        // Each field becomes a named multipart part, so keys such as "Title" bind to the action's
        // model by name.
        foreach (var (name, value) in fields)
            form.Add(new StringContent(value), name);
        if (fileField != null)
            form.Add(new ByteArrayContent(TestData.Png()), fileField, "photo.png");
        var response = await client.PostAsync(action, form);
        // The body is decoded before the status check, so both the failure message and the
        // callers' searches see plain Persian text.
        var body = WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode}: {body}");
        return body;
    }
}
