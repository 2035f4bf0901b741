// Stand-in of RavanMotor (not the real site): the cabin-filter category read by get-pr-ravan and
// its two products, the second one without a price.
namespace Galrerix.Stubs;

public static class RavanMotor
{
    private record Product(string Name, string Price);

    private static readonly Dictionary<string, Product> Products = new()
    {
        ["101"] = new("فیلتر کابین پژو 206", "۸۵۰٬۰۰۰ تومان"),
        ["102"] = new("فیلتر کابین سمند", null),
    };

    public static void MapRavanMotor(this IEndpointRouteBuilder app)
    {
        var site = app.Site("ravanmotor");
        site.MapGet("/c/30/{slug}", (HttpRequest request) => StubServer.Html(
            "<html><body>" + string.Concat(Products.Select(p => $"""
                <div class="mosaic-item text-center mb-3 px-1 px-md-2 col-6 col-sm-6 col-md-4 col-lg-4 col-xl-3">
                  <span>فیلتر کابین</span>
                  <a href="{StubServer.Base(request, "ravanmotor")}/p/{p.Key}">{p.Value.Name}</a>
                </div>
                """)) + "</body></html>"));
        // Only ids 101 and 102 answer, and other ids give 404, whereas the real shop has many more
        // products.
        site.MapGet("/p/{id}", (string id, HttpRequest request) =>
            Products.TryGetValue(id, out var product) ? StubServer.Html(Page(product, $"{StubServer.Base(request, "ravanmotor")}/img/{id}")) : Results.NotFound());
    }

    private static string Page(Product product, string image) => $"""
        <html><body>
        <h1 class="font-weight-bold mb-0">{product.Name}</h1>
        <div class="product-description-text">فیلتر کابین با لایه کربن فعال. مشاهده مشخصات</div>
        {(product.Price == null ? "" : $"""
        <div class="product-price font-size-7 text-nowrap">
          <span>{product.Price}</span>
        </div>
        """)}
        <div class="owl-slider-item" original-image="{image}-1.jpg"></div>
        <div class="owl-slider-item" original-image="{image}-2.jpg"></div>
        </body></html>
        """;
}
