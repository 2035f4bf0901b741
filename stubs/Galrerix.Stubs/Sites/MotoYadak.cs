// Stand-in of MotoYadak (not the real site): the oil category read by /get-pr and its two products,
// the second one out of stock.
namespace Galrerix.Stubs;

public static class MotoYadak
{
    private record Product(string Name, string Price, bool InStock);

    private static readonly Dictionary<string, Product> Products = new()
    {
        ["oil-5w30"] = new("روغن موتور 5W30 چهار لیتری", "1,200,000", true),
        ["oil-10w40"] = new("روغن موتور 10W40 چهار لیتری", "950,000", false),
    };

    public static void MapMotoYadak(this IEndpointRouteBuilder app)
    {
        var site = app.Site("motoyadak");
        site.MapGet("/product-category/oil/", (HttpRequest request) => StubServer.Html(
            "<html><body>" + string.Concat(Products.Select(p =>
                $"<div class=\"th-product-card\"><div class=\"th-product-card__name\"><a href=\"{StubServer.Base(request, "motoyadak")}/product/{p.Key}/\">{p.Value.Name}</a></div></div>"))
            + "</body></html>"));
        // Only the two slugs in Products answer, and any other product gives 404; the category
        // page lists just these two, unlike the real shop's full catalogue.
        site.MapGet("/product/{slug}/", (string slug, HttpRequest request) =>
            Products.TryGetValue(slug, out var product) ? StubServer.Html(Page(product, $"{StubServer.Base(request, "motoyadak")}/img/{slug}")) : Results.NotFound());
    }

    private static string Page(Product product, string image) => $"""
        <html><body>
        <h1 class="product_title entry-title">{product.Name}</h1>
        <div class="th-product__intro">روغن موتور تمام سنتتیک مناسب خودروهای بنزینی. مشاهده مشخصات</div>
        <div id="tab-description">حجم: 4 لیتر</div>
        <p class="price"><span class="woocommerce-Price-amount amount"><bdi>{product.Price}&nbsp;تومان</bdi></span></p>
        {(product.InStock ? "" : "<div class=\"th-status-badge__text\">در انبار موجود نمی\u200cباشد</div>")}
        <div class="woocommerce-product-gallery__image"><a href="{image}-1.jpg"><img src="{image}-1.jpg"></a></div>
        <div class="woocommerce-product-gallery__image"><a href="{image}-2.jpg"><img src="{image}-2.jpg"></a></div>
        </body></html>
        """;
}
