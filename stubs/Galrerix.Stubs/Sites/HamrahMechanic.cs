// Stand-in of Hamrah-mechanic's price page (not the real site), read by CalculateCarPrice/ShowPrice.
// The page is built from the request: the names asked, and prices that rise with the year and fall
// with the kilometre.
using System.Globalization;
using System.Net;

namespace Galrerix.Stubs;

public static class HamrahMechanic
{
    public static void MapHamrahMechanic(this IEndpointRouteBuilder app)
    {
        var site = app.Site("hamrahmechanic");
        site.MapGet("/carprice/{brand}/{model}/{year}/{type}/", (string brand, string model, int year, string type, long kilometer) =>
        {
            var price = Price(year, kilometer);
            var name = WebUtility.HtmlEncode(brand + " " + model);
            type = WebUtility.HtmlEncode(type);
            return StubServer.Html($"""
                <html><body>
                <h1>{name} {year} {type}</h1>
                <span class="carprice-info_car-info__price-number__LW3Uc">{Text(price)}</span>
                <strong class="carprice-info_price__number__F1wHU">{Text(price * 105 / 100)}</strong>
                <strong class="carprice-info_price__number__F1wHU">{Text(price * 95 / 100)}</strong>
                <table class="priceList_table__ThTF6"><tbody><tr><td><div><span>{name}</span><span>{type}</span></div></td><td><div><span>{Text(price)}</span></div></td></tr><tr><td><div><span>{name}</span><span>{type} پلاس</span></div></td><td><div><span>{Text(price + 30_000_000)}</span></div></td></tr></tbody></table>
                </body></html>
                """);
        });
    }

    /// <summary>
    /// 400 million toman for a car of 1390, 25 million more a year, 1,000 less a kilometre.
    /// </summary>
    private static long Price(int year, long kilometer) => 400_000_000 + (year - 1390) * 25_000_000L - kilometer * 1_000;

    private static string Text(long price) => price.ToString("N0", CultureInfo.InvariantCulture);
}
