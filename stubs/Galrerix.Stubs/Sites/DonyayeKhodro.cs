// Stand-in of Donya-e-Khodro (not the real site): the home page whose latest-news box /ns and
// GetLastNewsJob read, and the news page it links to.
namespace Galrerix.Stubs;

public static class DonyayeKhodro
{
    public static void MapDonyayeKhodro(this IEndpointRouteBuilder app)
    {
        var site = app.Site("donyayekhodro");
        site.MapGet("/", () => StubServer.Html("""
            <html><body>
            <section id="box3">
              <ul>
                <li>
                  <h3><a href="/news/1402/new-peugeot-prices">قیمت تازه محصولات پژو</a></h3>
                </li>
              </ul>
            </section>
            </body></html>
            """));
        site.MapGet("/news/1402/new-peugeot-prices", (HttpRequest request) => StubServer.Html($"""
            <html><body>
            <h1>قیمت تازه محصولات پژو</h1>
            <figure class="item-img">
              <img src="{StubServer.Base(request, "donyayekhodro")}/img/new-peugeot-prices.jpg">
            </figure>
            <div class="item-body"><p>قیمت کارخانه ای محصولات پژو اعلام شد.</p></div>
            </body></html>
            """));
    }
}
