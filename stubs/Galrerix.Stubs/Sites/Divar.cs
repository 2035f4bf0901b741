// Stand-in of Divar (not the real site): the car list read by /div and GetDivarAdsJob and three
// ads, the third one marked expensive by its price indicator.
namespace Galrerix.Stubs;

public static class Divar
{
    private record Ad(string Title, string City, string Kilometer, string Year, string Color, string Price, int Percent);

    private static readonly Dictionary<string, Ad> Ads = new()
    {
        ["peugeot-206-tehran"] = new("پژو 206 تیپ 2 مدل 1400", "تهران", "۵۰٬۰۰۰", "۱۴۰۰", "سفید", "۶۵۰٬۰۰۰٬۰۰۰ تومان", 30),
        ["peugeot-206-shiraz"] = new("پژو 206 تیپ 2 تمیز", "شیراز", "۱۲٬۵۰۰", "۱۴۰۰", "مشکی", "۷۲۰٬۰۰۰٬۰۰۰ تومان", 45),
        ["peugeot-206-expensive"] = new("پژو 206 تیپ 2 بی رقیب", "تهران", "۸۰٬۰۰۰", "۱۴۰۰", "نقره ای", "۹۹۰٬۰۰۰٬۰۰۰ تومان", 80),
    };

    public static void MapDivar(this IEndpointRouteBuilder app)
    {
        var site = app.Site("divar");
        site.MapGet("/s/iran/car", () => StubServer.Html(
            "<html><body><div class=\"browse-post-list-_-f3858\"><div>آگهی های خودرو</div>"
            + string.Concat(Ads.Select(ad => $"<div><a href=\"/v/{ad.Key}\">{ad.Value.Title}</a></div>"))
            + "</div></body></html>"));
        site.MapGet("/v/{id}", (string id, HttpRequest request) =>
            Ads.TryGetValue(id, out var ad) ? StubServer.Html(Page(ad, $"{StubServer.Base(request, "divar")}/img/{id}.jpg")) : Results.NotFound());
    }

    // The rows the scrapers read by position: 0 brand and type, 4 insurance, 5 gearbox, then how it
    // is sold and the price.
    private static string Row(string label, string value) =>
        $"<div class=\"kt-base-row kt-base-row--large kt-unexpandable-row\"><p>{label}</p><p>{value}</p></div>";

    private static string Cell(string label, string value) => $"<div><span>{label}</span><span>{value}</span></div>";

    /// <summary>
    /// Every ad here shows the same brand, engine, chassis, body, insurance, gearbox and sale rows
    /// and the same description; only the title, city, figures, price and indicator differ, whereas
    /// each real ad page shows its own details.
    /// </summary>
    private static string Page(Ad ad, string image) => $"""
        <html><body>
        <div class="kt-page-title__texts"><h1>{ad.Title}</h1><div>لحظاتی پیش در {ad.City} | سواری و وانت</div></div>
        <div class="post-page__section--padded">
        <ul class="kt-carousel__thumbnail-scroller"><li><button><span></span><picture><img srcset="{image}"></picture></button></li></ul>
        <div class="kt-price-evaluation-row__indicator" style="left:calc({ad.Percent}% - 8px)"></div>
        <div class="kt-group-row">{Cell("کارکرد", ad.Kilometer)}{Cell("مدل (سال تولید)", ad.Year)}{Cell("رنگ", ad.Color)}</div>
        {Row("برند و تیپ", "پژو 206 تیپ 2")}
        {Row("وضعیت موتور", "سالم")}
        {Row("وضعیت شاسی ها", "سالم و پلمپ")}
        {Row("وضعیت بدنه", "بدون رنگ")}
        {Row("مهلت بیمهٔ شخص ثالث", "۶ ماه")}
        {Row("گیربکس", "دنده\u200cای")}
        {Row("نحوه فروش", "نقدی")}
        {Row("قیمت پایه", ad.Price)}
        <p class="kt-description-row__text kt-description-row__text--primary">بدون تصادف، فنی سالم.</p>
        </div>
        </body></html>
        """;
}
