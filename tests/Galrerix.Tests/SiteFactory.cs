using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Newtonsoft.Json.Linq;
using RalroVan.Persistence.Context;

namespace Galrerix.Tests;

/// <summary>
/// The real startup on a fresh SQLite file and web root of its own; cron jobs never fire.
/// </summary>
public class SiteFactory : WebApplicationFactory<Program>
{
    public string Root { get; } = Directory.CreateTempSubdirectory("galrerix-").FullName;
    public string WebRoot => Path.Combine(Root, "wwwroot");

    /// <summary>
    /// Settings a test class puts over appsettings.json before the site starts.
    /// </summary>
    public Dictionary<string, string> Settings { get; } = new();

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        Directory.CreateDirectory(WebRoot);
        builder.UseSetting("ConnectionStrings:Default", "Data Source=" + Path.Combine(Root, "site.db"));
        builder.UseWebRoot(WebRoot);
        foreach (var job in new[] { "GetDivarAdsJob", "GetLastNewsJob", "BamaPriceJob", "RemoveExpireInstantAd", "RemoveExpireLadderAd" })
            builder.UseSetting("CronJobs:" + job, "0 0 0 1 1 ? 2099");
        // Quartz keeps a site's logger factory in static state, where a site disposed before another
        // starts would leave a disposed one; every site shares one that is never disposed.
        builder.ConfigureServices(services => services.AddSingleton<ILoggerFactory>(NullLoggerFactory.Instance));
        foreach (var setting in StandIn.Settings)
            builder.UseSetting(setting.Key, setting.Value);
        foreach (var setting in Settings)
            builder.UseSetting(setting.Key, setting.Value);
    }

    public T Db<T>(Func<DataBaseContext, T> work)
    {
        using var scope = Services.CreateScope();
        var db = scope.ServiceProvider.GetRequiredService<DataBaseContext>();
        var result = work(db);
        db.SaveChanges();
        return result;
    }

    public void Db(Action<DataBaseContext> work) => Db(db => { work(db); return 0; });

    public string MediaPath(string folder, string name) => Path.Combine(WebRoot, "Media", folder, name);

    public static async Task<JToken> Json(HttpResponseMessage response)
    {
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode}: {body}");
        return JToken.Parse(body);
    }
}
