/*
 * Runs the paid flows end to end against the NextPay and Sms stubs. Each test seeds rows through
 * site.Db, calls the JSON API as a signed-in user, and reads the gateway transaction id from the
 * URL it gets back with TransId. It then plays the gateway's callback from a client that has no
 * user token and doesn't follow redirects. Each callback is sent twice: before NextPay.MarkPaid it
 * must fail and leave the order unfinished, and after it the callback must succeed and set
 * IsFinally. Tests share one fixture, so each uses its own phone numbers and city names.
 */
using System.Net.Http.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using Galrerix.Stubs;
using Microsoft.AspNetCore.Mvc.Testing;
using Newtonsoft.Json.Linq;
using RalroVan.Domain.Entities.Discounts;
using RalroVan.Domain.Entities.Orders;
using RalroVan.Domain.Entities.SellPackages;
using RalroVan.Domain.Entities.Shop;

namespace Galrerix.Tests;

/// <summary>
/// Jobs 15, 17, 18, 19 and 20 through the payment gateway and SMS stand-ins, and the password reset.
/// </summary>
public class PaymentTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    /// <summary>
    /// The gateway URL must have the gateway's payment prefix, and its last path segment is the
    /// transaction id that NextPay.Payments is keyed by.
    /// </summary>
    private static string TransId(string gatewayUrl)
    {
        Assert.StartsWith("https://nextpay.org/nx/gateway/payment/", gatewayUrl);
        return gatewayUrl.Split('/').Last();
    }

    /// <summary>
    /// The gateway's callback reaches the site without the user's token.
    /// </summary>
    private HttpClient Gateway() => site.CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    [Fact]
    public async Task SellerSignsUpAndSetsAPasswordBySms()
    {
        // AddCatalogue seeds a city, model and variant and returns their ids; only the city is
        // needed for the seller.
        var cityId = site.Db(db => TestData.AddCatalogue(db, "ساری").CityId);
        var client = site.CreateClient();
        var request = new { Name = "حسن", Family = "احمدی", PhoneNumber = "09130000001", Phone = "0111", CityId = cityId, Address = "ساری" };
        // The first sign-up for a phone succeeds, and repeating the same request must fail.
        Assert.True((bool)(await SiteFactory.Post(client, "/api/Seller/BecomeASeller", request))["isSuccess"]);
        Assert.False((bool)(await SiteFactory.Post(client, "/api/Seller/BecomeASeller", request))["isSuccess"]);
        // A phone that already has an account can also become a seller, so both paths are covered.
        await Auth.CreateUser(site, "09130000002");
        Assert.True((bool)(await SiteFactory.Post(client, "/api/Seller/BecomeASeller", request with { PhoneNumber = "09130000002" }))["isSuccess"]);
        // Both paths must send an SMS naming "حسن احمدی", create a SellerAgent in the chosen city
        // and give the user role "2".
        foreach (var phone in new[] { "09130000001", "09130000002" })
        {
            Assert.Contains(Sms.Messages, m => m.Receptor == phone && m.Text.Contains("حسن احمدی"));
            Assert.True(site.Db(db => db.SellerAgents.Any(a => db.Users.Any(u => u.Id == a.UserAppId && u.UserName == phone) && a.CityId == cityId)));
            Assert.True(site.Db(db => db.UserRoles.Any(r => r.RoleId == "2" && db.Users.Any(u => u.Id == r.UserId && u.UserName == phone))));
        }
        // The new seller can't sign in with an arbitrary password; a password is set only through
        // the SMS reset below.
        Assert.Null(await Auth.Login(client, "09130000001", "x"));

        // Resetting for an unknown phone fails.
        Assert.False((bool)(await SiteFactory.Post(client, "/api/User/ResetPassword", new { PhoneNumber = "09139999999" }))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Post(client, "/api/User/ResetPassword", new { PhoneNumber = "09130000001" }))["isSuccess"]);
        // The messages are read over HTTP from the stub's own endpoint, and the code is the first
        // six-digit run in the latest text sent to that phone.
        var messages = await new HttpClient().GetFromJsonAsync<JsonArray>(StandIn.Url + "/sms/messages");
        var code = Regex.Match((string)messages.Last(m => (string)m["receptor"] == "09130000001")["text"], @"\d{6}").Value;
        // "x" + code is a wrong code. The second check pairs the right code with another phone,
        // and only the right pair succeeds.
        var verify = new { PhoneNumber = "09130000001", NewPassword = Auth.Password, ConfirmNewPassword = Auth.Password, Code = "x" + code };
        Assert.False((bool)(await SiteFactory.Post(client, "/api/User/ResetPasswordVerify", verify))["isSuccess"]);
        Assert.False((bool)(await SiteFactory.Post(client, "/api/User/ResetPasswordVerify", verify with { PhoneNumber = "09139999999", Code = code }))["isSuccess"]);
        Assert.True((bool)(await SiteFactory.Post(client, "/api/User/ResetPasswordVerify", verify with { Code = code }))["isSuccess"]);

        // Signing in with the reset password must work, and a new seller's product list must be
        // empty.
        client.DefaultRequestHeaders.Authorization = new("Bearer", await Auth.Login(client, "09130000001"));
        Assert.Equal(0, (int)(await SiteFactory.Json(await client.GetAsync("/api/Seller/GetProduct")))["rowsCount"]);
    }

    [Fact]
    public async Task AdPromotionsArePaidThroughTheGateway()
    {
        var c = site.Db(db => TestData.AddCatalogue(db, "کاشان"));
        var (client, userId) = await Auth.SignedIn(site, "09130000011");
        var adId = site.Db(db =>
        {
            // Units row 1 holds the prices: AdPrice 15000, InstantPrice 20000 and LadderPrice
            // 30000, which must reappear as the order prices and gateway amounts below.
            var units = db.Units.Find(1);
            (units.AdPrice, units.InstantPrice, units.LadderPrice) = (15000, 20000, 30000);
            var ad = TestData.Ad(c, "ارتقا");
            ad.UserAppId = userId;
            db.Ads.Add(ad);
            db.SaveChanges();
            return ad.Id;
        });

        // RetrieveAdPayment opens an Ad order priced at AdPrice and returns the gateway URL under
        // data.getWayUrl.
        var retrieve = await SiteFactory.Json(await client.GetAsync($"/api/AdsManagement/RetrieveAdPayment?AdId={adId}"));
        Assert.Equal(15000, NextPay.Payments[TransId((string)retrieve["data"]["getWayUrl"])].Amount);
        Assert.Equal(15000, site.Db(db => db.UserOrders.Single(o => o.OrderType == OrderType.Ad && o.RelatedId == adId).Price));

        var callback = Gateway();
        // Each promotion has its own endpoint and callback path; the POST returns the gateway URL
        // under "url", and the gateway amount must equal that promotion's unit price.
        foreach (var (action, verify, price) in new[] { ("InstantAds", "verifyInstant", 20000L), ("LadderAds", "verifyledder", 30000L) })
        {
            var transId = TransId((string)(await SiteFactory.Post(client, $"/api/AdsManagement/{action}?id={adId}"))["url"]);
            var payment = NextPay.Payments[transId];
            Assert.Equal(price, payment.Amount);
            // The callback query mirrors what the gateway sends back: transaction id, order id,
            // status and amount.
            var url = $"/{verify}?trans_id={transId}&order_id={payment.OrderId}&np_status=OK&amount={price}";
            // Before MarkPaid, verification fails and the callback redirects to the status page
            // with Status=False and the encoded Url "/".
            Assert.EndsWith("Status=False&Url=%2F", (await callback.GetAsync(url)).Headers.Location.OriginalString);
            Assert.False(site.Db(db => db.UserOrders.Find(int.Parse(payment.OrderId)).IsFinally));
            NextPay.MarkPaid(transId);
            Assert.EndsWith("Status=True&Url=%2F", (await callback.GetAsync(url)).Headers.Location.OriginalString);
            Assert.True(site.Db(db => db.UserOrders.Find(int.Parse(payment.OrderId)).IsFinally));
        }
        // After both promotions are paid, a product is seeded to check that a cart isn't merged
        // into an open promotion order.
        var product = site.Db(db => { var p = new Product { Name = "بوق", Count = 5, Price = 500, ProductCategoryId = 1, ProductCarCategoryId = 10 }; db.Products.Add(p); db.SaveChanges(); return p.Id; });
        // This instant promotion is opened but never paid, so an unfinished ad order exists when
        // the cart is filled.
        await SiteFactory.Post(client, $"/api/AdsManagement/InstantAds?id={adId}");
        await SiteFactory.Post(client, "/api/Orders/AddToCart", new { Id = product, Count = 1 });
        // The cart item must land in a shop order (OrderType.خرید_از_فروشگاه), not in the unpaid
        // ad order.
        Assert.Equal(OrderType.خرید_از_فروشگاه, site.Db(db => db.UserOrders.Find(db.OrderItems.Single(i => i.ProductId == product).OrderId).OrderType));
        var ad = site.Db(db => db.Ads.Find(adId));
        Assert.True(ad.IsInstant);
        // The paid instant promotion lasts about 24 hours from payment, and the ladder window is
        // about 6 hours; both checks use local time through DateTime.Now.
        Assert.InRange(ad.InstantExpireTime.Value, DateTime.Now.AddHours(23.9), DateTime.Now.AddHours(24));
        Assert.InRange(ad.LadderExpireTime.Value - ad.LadderTime.Value, TimeSpan.FromHours(5.9), TimeSpan.FromHours(6));
    }

    [Fact]
    public async Task CartIsPaidAndClosed()
    {
        var product = site.Db(db =>
        {
            // SHOP100 takes 100 off the cart; the product costs 1000 each.
            db.Discounts.Add(new Discount { Code = "SHOP100", Price = 100 });
            var product = new Product { Name = "باتری", Count = 10, Price = 1000, ProductCategoryId = 1, ProductCarCategoryId = 10 };
            db.Products.Add(product);
            db.SaveChanges();
            return product.Id;
        });
        // Two buyers order two units each: 2 × 1000 = 2000 without a code, and 2000 − 100 = 1900
        // with SHOP100.
        foreach (var (phone, code, price) in new[] { ("09130000021", null, 2000L), ("09130000022", "SHOP100", 1900L) })
        {
            var (client, userId) = await Auth.SignedIn(site, phone);
            await SiteFactory.Post(client, "/api/Orders/AddToCart", new { Id = product, Count = 2 });
            // Each buyer is a new phone, so their cart is their only order.
            var orderId = site.Db(db => db.UserOrders.Single(o => o.UserId == userId).Id);
            await SiteFactory.Post(client, "/api/Orders/SetOrderAddress", new { Id = orderId, FullName = "نرگس", FullAddress = "قم", PhoneNumber = phone, PostCode = "1" });
            if (code != null)
                Assert.True((bool)(await SiteFactory.Post(client, "/api/Orders/SetOrderDiscount", new { OrderId = orderId, Code = code }))["isSuccess"]);

            // SubmitCart returns the gateway URL under redirectUrl, and both the gateway amount
            // and the stored FinalPrice must equal the expected price.
            var transId = TransId((string)(await SiteFactory.Post(client, $"/api/Orders/SubmitCart?cartId={orderId}"))["redirectUrl"]);
            Assert.Equal(price, NextPay.Payments[transId].Amount);
            Assert.Equal(price, site.Db(db => db.UserOrders.Find(orderId).FinalPrice));

            var callback = Gateway();
            var url = $"/verifyProductOrder?trans_id={transId}&order_id={orderId}&np_status=OK&amount={price}";
            Assert.EndsWith("Status=False&Url=%2F", (await callback.GetAsync(url)).Headers.Location.OriginalString);
            Assert.False(site.Db(db => db.UserOrders.Find(orderId).IsFinally));
            NextPay.MarkPaid(transId);
            Assert.EndsWith("Status=True&Url=%2F", (await callback.GetAsync(url)).Headers.Location.OriginalString);
            Assert.True(site.Db(db => db.UserOrders.Find(orderId).IsFinally));
            // After payment the buyer gets an SMS that includes the FullName given in the order
            // address.
            Assert.Contains(Sms.Messages, m => m.Receptor == phone && m.Text.Contains("نرگس"));
        }
    }

    [Fact]
    public async Task CarRequestsArePaid()
    {
        var c = site.Db(db => TestData.AddCatalogue(db, "زنجان"));
        // BuyRequest 3 and SellRequest 5 are the points a user gains per request: after one of
        // each, Point must be 3 + 5 = 8.
        site.Db(db => { var units = db.Units.Find(1); (units.BuyRequest, units.SellRequest) = (3, 5); });
        var packageId = site.Db(db => { var p = new SellPackage { Name = "طلایی" }; db.Add(p); db.SaveChanges(); return p.Id; });
        var buy = new { FullName = "امیر", PhoneNumber = "09130000031", minPrice = 100, CityId = c.CityId, ModelId = c.ModelId, ModelDiversityId = c.DiversityId, Description = "نو" };
        // Car requests need a signed-in user, so an anonymous post gets 401.
        Assert.Equal(401, (int)(await site.CreateClient().PostAsJsonAsync("/api/RequestForCar/RequestBuyCar", buy)).StatusCode);

        var (client, userId) = await Auth.SignedIn(site, "09130000031");
        Assert.True((bool)(await SiteFactory.Post(client, "/api/RequestForCar/RequestBuyCar", buy))["isSuccess"]);
        var sell = new { FullName = "امیر", PhoneNumber = "09130000031", OperationCount = 100, SellPackageId = packageId, CityId = c.CityId, ModelId = c.ModelId, ModelDiversityId = c.DiversityId };
        Assert.True((bool)(await SiteFactory.Post(client, "/api/RequestForCar/RequestSellCar", sell))["isSuccess"]);
        var orders = site.Db(db => db.UserOrders.Where(o => o.UserId == userId).OrderBy(o => o.Id).ToList());
        // Ordered by Id, the buy request's order comes before the sell request's, and each is
        // priced at 10000.
        Assert.Equal(new[] { (OrderType.BuyRequest, 10000L), (OrderType.SellRequest, 10000L) }, orders.Select(o => (o.OrderType, o.Price)));
        // Each request opens a 10000 gateway payment for its order as soon as it is made.
        Assert.All(orders, o => Assert.Contains(NextPay.Payments.Values, p => p.OrderId == o.Id.ToString() && p.Amount == 10000));
        Assert.Equal(userId, site.Db(db => db.RequestsForSellCar.Single().UserId));
        Assert.Equal(8, site.Db(db => db.Users.Find(userId).Point));

        var callback = Gateway();
        foreach (var order in orders)
        {
            // RepaymentCarOrder starts a new gateway payment for the existing order and returns
            // its URL under "data".
            var transId = TransId((string)(await SiteFactory.Post(client, $"/api/RequestForCar/RepaymentCarOrder?orderId={order.Id}"))["data"]);
            Assert.Equal(10000, NextPay.Payments[transId].Amount);
            var url = $"/verifyPaymentBuyCar?trans_id={transId}&order_id={order.Id}&np_status=OK&amount=10000";
            // This callback answers with JSON rather than a redirect, so its isSuccess is read
            // directly.
            Assert.False((bool)(await SiteFactory.Json(await callback.GetAsync(url)))["isSuccess"]);
            Assert.False(site.Db(db => db.UserOrders.Find(order.Id).IsFinally));
            NextPay.MarkPaid(transId);
            Assert.True((bool)(await SiteFactory.Json(await callback.GetAsync(url)))["isSuccess"]);
            // A paid order must store the transaction id that verified it.
            Assert.Equal((true, transId), site.Db(db => { var o = db.UserOrders.Find(order.Id); return (o.IsFinally, o.TransId); }));
        }
    }
}
