// Stand-in of Bama (not the real site): the price list read by BamaPriceJob, the review list read
// by /bama-ct and the one review its links and /tsts lead to, nested as their ChildNodes indexes expect.
namespace Galrerix.Stubs;

public static class Bama
{
    public static void MapBama(this IEndpointRouteBuilder app)
    {
        var site = app.Site("bama");
        // This price list is fixed text that changes only when a test replaces PriceList, whereas
        // the real site's prices change over time.
        site.MapGet("/price", () => StubServer.Html(PriceList));
        site.MapGet("/car-reviews", (HttpRequest request) => StubServer.Html(ReviewList(StubServer.Base(request, "bama"))));
        // Only this one review address is mapped, so any other review link gets the server's 404,
        // whereas the real site has review pages for many cars.
        site.MapGet("/car-reviews/mazda/2ir-specs-1066", (HttpRequest request) => StubServer.Html(Review(StubServer.Base(request, "bama"))));
    }

    private static string PriceRow(string name, string model, string date, string price, string percent, string status, string type) => $"""
            <div>
              <div>
                <div>
                  <span>{name}</span>
                  <span>{model}</span>
                  <span>{date}</span>
                </div>
                <div>
                  <span>{price}</span>
                  <span>
                    <i class="{status}"></i>
                    {percent}
                  </span>
                  <span>{type}</span>
                </div>
              </div>
            </div>
        """;

    private static string PriceBrand(string title, string icon, params string[] rows) => $"""
          <div>
            <div>
              <div>
                <h2>{title}</h2>
              </div>
              <div>
                <i class="{icon}"></i>
              </div>
            </div>
            <div>
            {string.Join("\n", rows)}
            </div>
          </div>
        """;

    /// <summary>
    /// The price list page; a test that runs this stand-in in its own process may swap it for a changed one.
    /// </summary>
    public static string PriceList = $"""
        <html><body>
        <div class="price-page-listing">
        {PriceBrand("پژو", "icon-peugeot",
            PriceRow("پژو 206", "تیپ 2", "1402", "۶۵۰٬۰۰۰٬۰۰۰", "۲٪", "price-up", "بازار"),
            PriceRow("پژو 207", "اتوماتیک", "1402", "۹۸۰٬۰۰۰٬۰۰۰", "۱٪", "price-down", "کارخانه"))}
        {PriceBrand("مزدا", "icon-mazda",
            PriceRow("مزدا 3", "تیپ 4", "2020", "۳٬۲۰۰٬۰۰۰٬۰۰۰", "۰٪", "price-same", "بازار"))}
        </div>
        </body></html>
        """;

    private static string ReviewList(string b) => $"""
        <html><body>
        <div class="grid-outer">
          <div>
            <div>
              <div>
                <div>
                  <span>نقد و بررسی</span>
                  <div>
                    <span></span>
                    <img data-src="{b}/img/mazda-logo.png">
                    <img data-src="{b}/img/mazda.jpg">
                  </div>
                  <div>
                    <span>مزدا</span>
                    <span>Mazda</span>
                  </div>
                  <div>
                    <div>
                      <ul>
                        <li>
                          <a href="{b}/car-reviews/mazda/2ir-specs-1066">مزدا 3</a>
                        </li>
                      </ul>
                    </div>
                  </div>
                </div>
              </div>
            </div>
          </div>
        </div>
        </body></html>
        """;

    // The scores sit at ChildNodes 1, 3, 5, 7 and 9 of their row, between whitespace text nodes.
    private static string Score(string value) => $"""<div><div><div><span val="{value}"></span></div></div></div>""";

    private static string Review(string b) => $"""
        <html><body>
        <h1>مزدا 3 مدل 2020</h1>
        <p class="research-description">مزدا 3 سدانی خوش ساخت با موتور 2 لیتری است.</p>
        <div class="car-overview">
          <div>
            <div>
              <div>
                <div>
                  {Score("8")}
                  {Score("7")}
                  {Score("9")}
                  {Score("6")}
                  {Score("5")}
                </div>
              </div>
            </div>
          </div>
        </div>
        <ul class="pros-cons">
          <li>
            <h3>نقاط قوت</h3>
            <ul>
              <li>فرمان دقیق</li>
              <li>کابین ساکت</li>
            </ul>
          </li>
          <li>
            <h3>نقاط ضعف</h3>
            <ul>
              <li>قیمت بالا</li>
            </ul>
          </li>
        </ul>
        <div class="tab-detail tabui-detail">
          <div>
            <div>قیمت بازار: ۳٬۲۰۰٬۰۰۰٬۰۰۰ تومان</div>
            <div>
              <div>
                <h3>موتور</h3>
                <ul>
                  <li>
                    <span>حجم موتور</span>
                    <span>2000 سی سی</span>
                  </li>
                  <li>
                    <span>توربو</span>
                    <span><i class="icon-close"></i></span>
                  </li>
                </ul>
              </div>
            </div>
            <div>
              <div>
                <h3>امکانات</h3>
                <ul>
                  <li>
                    <span>سانروف</span>
                    <span><i class="icon-check"></i></span>
                  </li>
                </ul>
              </div>
            </div>
            <div>نظرات کاربران</div>
          </div>
        </div>
        <div class="swiper-wrapper">
          <div>
            <img src="{b}/img/mazda3-front.jpg">
          </div>
          <div>
            <img src="{b}/img/mazda3-cabin.jpg">
          </div>
        </div>
        </body></html>
        """;
}
