// Stand-in of OilBest (not the real site): the brands page read by oil-best (Suzuki after 27
// placeholder brands), the Suzuki category read by get-det and its two car pages. Image addresses
// are relative, as the scrapers put the site's address before them.
namespace Galrerix.Stubs;

public static class OilBest
{
    private static readonly Dictionary<string, string> Cars = new()
    {
        ["suzuki-vitara"] = "سوزوکی ویتارا",
        ["suzuki-grand-vitara"] = "سوزوکی گرند ویتارا",
    };

    public static void MapOilBest(this IEndpointRouteBuilder app)
    {
        var site = app.Site("oilbest");
        // Suzuki comes after 27 other brands, 28th as on the real page, since get-det stores its cars
        // under brand 28.
        site.MapGet("/car-brands/", (HttpRequest request) => StubServer.Html(
            "<html><body><div class=\"wpb_single_image wpb_content_element\"><img src=\"img/banner.jpg\" alt=\"banner\"></div>"
            + string.Concat(Enumerable.Range(1, 27).Select(i => Brand(request, "برند " + i, "brand-" + i)))
            + Brand(request, "سوزوکی", "suzuki") + "</body></html>"));
        site.MapGet("/category/car-brands/suzuki/", (HttpRequest request) => StubServer.Html(
            "<html><body>" + string.Concat(Cars.Keys.Select(slug =>
                $"<div class=\"readmore\"><a href=\"{StubServer.Base(request, "oilbest")}/{slug}/\">ادامه مطلب</a></div>"))
            + "</body></html>"));
        site.MapGet("/{slug}/", (string slug) => Cars.TryGetValue(slug, out var name) ? StubServer.Html(Car(name, slug)) : Results.NotFound());
    }

    private static string Brand(HttpRequest request, string title, string slug) => $"""
        <div class="wpb_single_image wpb_content_element vc_align_center">
          <h4>{title}</h4>
          <div>
            <a href="{StubServer.Base(request, "oilbest")}/category/car-brands/{slug}/"><img src="img/{slug}.png" alt="{slug}"></a>
          </div>
        </div>
        """;

    // The scrapers read the eighth wpb_wrapper as the oil guide.
    private static string Car(string name, string slug) => $"""
        <html><body>
        <h1 class="entry-title clearfix">{name}</h1>
        <img class="attachment-zanbil_detail_thumb size-zanbil_detail_thumb wp-post-image" src="img/{slug}.jpg">
        {string.Concat(Enumerable.Repeat("<div class=\"wpb_wrapper\"></div>", 7))}
        <div class="wpb_wrapper">
          <p>روغن موتور: 5W30</p>
          <p>حجم روغن: 4 لیتر</p>
        </div>
        </body></html>
        """;
}
