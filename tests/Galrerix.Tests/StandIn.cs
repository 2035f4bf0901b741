using Microsoft.Extensions.DependencyInjection;
using Quartz;

namespace Galrerix.Tests;

/// <summary>
/// The stand-in of the third-party sites (stubs/Galrerix.Stubs), started once per test run on a free
/// loopback port. Every SiteFactory puts these settings over appsettings.json, so the site addresses
/// that the site keeps in static state are the same whichever test class starts first.
/// </summary>
public static class StandIn
{
    public static readonly string Url = Galrerix.Stubs.StubServer.Start("http://127.0.0.1:0").Urls.First();

    public static readonly Dictionary<string, string> Settings =
        new[] { "Bama", "Divar", "DonyayeKhodro", "HamrahMechanic", "MotoYadak", "OilBest", "RavanMotor" }
            .ToDictionary(site => "WebSites:" + site, site => Url + "/" + site.ToLowerInvariant())
            .Append(new("PaymentGateway:BaseUrl", Url + "/nextpay")).Append(new("Sms:Url", Url + "/sms/send"))
            .ToDictionary();

    /// <summary>
    /// Runs a cron job now, the way Quartz would: made in a scope of the site's services.
    /// </summary>
    public static async Task RunJob<TJob>(this SiteFactory site) where TJob : IJob
    {
        using var scope = site.Services.CreateScope();
        await ActivatorUtilities.CreateInstance<TJob>(scope.ServiceProvider).Execute(null);
    }
}
