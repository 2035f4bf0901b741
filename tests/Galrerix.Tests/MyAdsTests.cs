/*
 * Signs in two users and runs one ad through post, list, read, edit, image delete and ad delete,
 * checking the stored rows and image files after each step. The second user's calls on the first
 * user's ad are refused at every step, and anonymous callers get 401 from the ad list. Images go
 * up as multipart form parts built by TestData.Form from the field dictionary and the named file
 * parts.
 */
namespace Galrerix.Tests;

/// <summary>
/// Job 17: a user's own ads, posted and edited with watermarked images.
/// </summary>
public class MyAdsTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task PostEditAndDeleteOwnAds()
    {
        var c = site.Db(db => TestData.AddCatalogue(db, body: "suv"));
        var (client, userId) = await Auth.SignedIn(site, "09120000011");
        var (other, _) = await Auth.SignedIn(site, "09120000012");
        Assert.Equal(401, (int)(await site.CreateClient().GetAsync("/api/AdsManagement/GetAds")).StatusCode);

        // Field names follow model binding, so Images[0].IsDefaultImage marks the first uploaded
        // image as the default.
        var fields = new Dictionary<string, string>
        {
            ["Title"] = "فروش فوری", ["AdCategoryId"] = "2", ["CityId"] = c.CityId.ToString(), ["ModelId"] = c.ModelId.ToString(),
            ["ModelDiversityId"] = c.DiversityId.ToString(), ["YearOfConstruction"] = c.YearId.ToString(), ["operation"] = "1000",
            ["Color"] = "سفید", ["Insurance"] = "دارد", ["DefType"] = "Automatic", ["Price"] = "900", ["Description"] = "تمیز",
            ["DocStatus"] = "Mortgaged", ["Images[0].IsDefaultImage"] = "true"
        };
        var posted = await SiteFactory.Json(await client.PostAsync("/api/AdsManagement/PostAd", TestData.Form(fields, "Images[0].ImageName", "Images[1].ImageName")));
        Assert.True((bool)posted["isSuccess"]);
        var ad = site.Db(db => db.Ads.Single(a => a.UserAppId == userId));
        // No form field gives a body type; the expected suv matches the body seeded with the
        // catalogue.
        Assert.Equal(RalroVan.Domain.Entities.Ads.BodyType.suv, ad.BodyType);
        Assert.Equal(RalroVan.Domain.Entities.Ads.DocStatus.Mortgaged, ad.DocStatus);
        var postedImages = site.Db(db => db.AdImages.Where(i => i.AdId == ad.Id).OrderBy(i => i.Id).ToList());
        var firstImage = postedImages[0];
        Assert.True(File.Exists(site.MediaPath("Ads", postedImages[1].ImageName)));

        var mine = await SiteFactory.Json(await client.GetAsync("/api/AdsManagement/GetAds"));
        Assert.EndsWith("/Media/Ads/" + firstImage.ImageName, (string)mine.Single()["featureImage"]);
        Assert.Equal("فروش فوری", (string)(await SiteFactory.Json(await client.GetAsync($"/api/AdsManagement/GetAd?id={ad.Id}")))["title"]);
        Assert.Equal(404, (int)(await other.GetAsync($"/api/AdsManagement/GetAd?id={ad.Id}")).StatusCode);

        // The edit keeps the first image by sending its Id and adds one new image as the default.
        // It leaves out the second image, which is then removed along with its file.
        var edit = new Dictionary<string, string>(fields) { ["Id"] = ad.Id.ToString(), ["yearOfConstructionId"] = c.YearId.ToString(), ["Price"] = "800",
            ["Images[0].Id"] = firstImage.Id.ToString(), ["Images[0].IsDefaultImage"] = "false", ["NewImages[0].IsDefaultImage"] = "true" };
        // Another user's edit answers HTTP 400 rather than a reply with isSuccess false.
        Assert.Equal(400, (int)(await other.PostAsync("/api/AdsManagement/Edit", TestData.Form(edit, "NewImages[0].ImageName"))).StatusCode);
        Assert.True((bool)(await SiteFactory.Json(await client.PostAsync("/api/AdsManagement/Edit", TestData.Form(edit, "NewImages[0].ImageName"))))["isSuccess"]);
        var images = site.Db(db => db.AdImages.Where(i => i.AdId == ad.Id).OrderBy(i => i.Id).ToList());
        Assert.Equal(firstImage.Id, images[0].Id);
        Assert.Equal(2, images.Count);
        Assert.False(images[0].IsDefaultImage);
        Assert.False(File.Exists(site.MediaPath("Ads", postedImages[1].ImageName)));
        Assert.Equal(800, site.Db(db => db.Ads.Find(ad.Id)).Price);

        // Deleting one image or the whole ad as another user returns isSuccess false, while the
        // owner's delete removes both the rows and the image files.
        Assert.False((bool)(await SiteFactory.Post(other, $"/api/AdsManagement/DeleteAdImage?id={images[0].Id}"))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Post(client, $"/api/AdsManagement/DeleteAdImage?id={images[0].Id}"))["isSuccess"]);
        Assert.False(File.Exists(site.MediaPath("Ads", images[0].ImageName)));

        Assert.False((bool)(await SiteFactory.Post(other, $"/api/AdsManagement/DeleteAd?id={ad.Id}"))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Post(client, $"/api/AdsManagement/DeleteAd?id={ad.Id}"))["isSuccess"]);
        Assert.False(File.Exists(site.MediaPath("Ads", images[1].ImageName)));
        Assert.False(site.Db(db => db.Ads.Any() || db.AdImages.Any()));

        // Ad categories are readable without signing in, and two are expected.
        Assert.Equal(2, (await SiteFactory.Json(await site.CreateClient().GetAsync("/api/AdsManagement/GetAdCategories"))).Count());
    }
}
