/*
 * Checks the admin endpoints for new cars with one admin token and one Seller token, and a Seller
 * gets 403. The admin creates a car with two images, edits it, and changes its price, price type
 * and availability. It then deletes the car along with its images and files.
 */
using System.Net.Http.Json;
using Galrerix.Domain.Entities.UnUsedCars;

namespace Galrerix.Tests;

/// <summary>
/// Job 23: the admin's new cars, through an admin's token.
/// </summary>
public class NewCarsAdminTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task AdminManagesNewCars()
    {
        var (admin, _) = await Auth.SignedIn(site, "09120000041", "admin");
        var (user, _) = await Auth.SignedIn(site, "09120000042", "Seller");
        Assert.Equal(403, (int)(await user.GetAsync("/api/UnUsedCar/Index")).StatusCode);

        var fields = new Dictionary<string, string> { ["Name"] = "خودرو نو", ["Description"] = "صفر", ["FinalPrice"] = "0", ["PrePayment"] = "10",
            ["PhoneNumberToCall"] = "021", ["IsAvailable"] = "true", ["Images[0].IsDefaultImage"] = "true", ["Images[1].Order"] = "1" };
        Assert.Equal(403, (int)(await user.PostAsync("/api/UnUsedCar/Create", TestData.Form(fields, "Images[0].ImageName"))).StatusCode);
        Assert.True((bool)(await SiteFactory.Json(await admin.PostAsync("/api/UnUsedCar/Create", TestData.Form(fields, "Images[0].ImageName", "Images[1].ImageName"))))["isSuccess"]);
        var car = site.Db(db => db.UnusedCars.Single());
        // A final price of 0 stores the car with the consultation price type; the later edit to
        // 500 switches it to a set price.
        Assert.Equal(UnUsedCarPriceType.ConsultationPrice, car.PriceType);
        var images = (await SiteFactory.Json(await admin.GetAsync("/api/UnUsedCar/Index"))).Single()["images"];
        Assert.Equal(2, images.Count());

        // The edit names only the first image by Id and adds one new image. The second image is
        // dropped and its file removed, leaving two image rows.
        var edit = new Dictionary<string, string> { ["Id"] = car.Id.ToString(), ["Name"] = "خودرو نو 2", ["FinalPrice"] = "500", ["IsAvailable"] = "true",
            ["Images[0].Id"] = (string)images[0]["id"], ["NewImages[0].Order"] = "2" };
        Assert.True((bool)(await SiteFactory.Json(await admin.PostAsync("/api/UnUsedCar/Edit", TestData.Form(edit, "NewImages[0].ImageName"))))["isSuccess"]);
        car = site.Db(db => db.UnusedCars.Single());
        Assert.Equal(("خودرو نو 2", 500L, UnUsedCarPriceType.SetPrice), (car.Name, car.FinalPrice, car.PriceType));
        var srcs = site.Db(db => db.Images.Where(i => i.RelatedType == "UnUsedCar").Select(i => i.ImageSrc).ToList());
        Assert.Equal(2, srcs.Count);
        Assert.Contains((string)images[0]["imageSrc"], srcs);
        Assert.False(File.Exists(site.MediaPath("UnUsedCar", (string)images[1]["imageSrc"])));

        Assert.True((bool)(await SiteFactory.Json(await admin.PostAsJsonAsync("/api/UnUsedCar/ChangePrice", new { Id = car.Id, Price = 700 })))["isSuccess"]);
        // ChangePriceType switches from a set price back to consultation, and ChangeIsAvailable
        // flips availability from true to false, while the stored price becomes 700.
        Assert.True((bool)(await SiteFactory.Post(admin, $"/api/UnUsedCar/ChangePriceType?unUsedCarId={car.Id}"))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Post(admin, $"/api/UnUsedCar/ChangeIsAvailable?unUsedCarId={car.Id}"))["isSuccess"]);
        car = site.Db(db => db.UnusedCars.Single());
        Assert.Equal((700L, UnUsedCarPriceType.ConsultationPrice, false), (car.FinalPrice, car.PriceType, car.IsAvailable));
        // An unknown id gives isSuccess false rather than an error status.
        Assert.False((bool)(await SiteFactory.Post(admin, "/api/UnUsedCar/ChangeIsAvailable?unUsedCarId=999"))["isSuccess"]);

        Assert.True((bool)(await SiteFactory.Post(admin, $"/api/UnUsedCar/Delete?unUsedCarId={car.Id}"))["isSuccess"]);
        Assert.False(site.Db(db => db.UnusedCars.Any() || db.Images.Any()));
        // Deleting removes the car, its Image rows found by RelatedType, and the file behind every
        // remaining source.
        Assert.All(srcs, src => Assert.False(File.Exists(site.MediaPath("UnUsedCar", src))));
    }
}
