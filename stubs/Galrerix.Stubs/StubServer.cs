// Stand-in of the third-party sites, the payment gateway and the SMS gateway (not those services): the server that maps each of them.
namespace Galrerix.Stubs;

/// <summary>
/// A stand-in of the third-party sites that the scrapers, the price estimate and the cron jobs read,
/// for runs without outside network. Each site lives under a path of its own (http://host/bama,
/// /divar, ...) and serves only small pages shaped like the markup its scraper reads.
/// </summary>
public static class StubServer
{
    private static readonly byte[] BlankPng =
        Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAAAAAA6fptVAAAACklEQVR4nGP4DwABAQEAsTj2FAAAAABJRU5ErkJggg==");

    /// <summary>
    /// Builds and starts the stand-in on the url (port 0 takes a free port; app.Urls then holds it).
    /// </summary>
    public static WebApplication Start(string url)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.WebHost.UseUrls(url);
        var app = builder.Build();

        app.MapBama();
        app.MapDivar();
        app.MapDonyayeKhodro();
        app.MapHamrahMechanic();
        app.MapMotoYadak();
        app.MapOilBest();
        app.MapRavanMotor();
        app.MapNextPay();
        app.MapSms();

        app.Start();
        return app;
    }

    /// <summary>
    /// A site's own routes under /{name}, with a blank placeholder image for every /{name}/img/{file}.
    /// </summary>
    public static RouteGroupBuilder Site(this IEndpointRouteBuilder app, string name)
    {
        var site = app.MapGroup("/" + name);
        site.MapGet("/img/{file}", (string file) => Results.File(BlankPng, "image/png"));
        return site;
    }

    /// <summary>
    /// The address of the site under /{name} as the request reached it, for absolute links and images.
    /// </summary>
    public static string Base(HttpRequest request, string name) => $"{request.Scheme}://{request.Host}/{name}";

    public static IResult Html(string body) => Results.Content(body, "text/html; charset=utf-8");
}
