using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.DependencyInjection;
using System.Net.Http.Json;
using Newtonsoft.Json.Linq;
using RalroVan.Persistence.Context;

namespace Galrerix.Tests;

/// <summary>
/// The real startup on a fresh SQLite file and web root of its own. The Quartz scheduler is left
/// out: it keeps the first host's logger in static state, which breaks the hosts started after it.
/// </summary>
public class SiteFactory : WebApplicationFactory<Program>
{
    public string Root { get; } = Directory.CreateTempSubdirectory("galrerix-").FullName;
    public string WebRoot => Path.Combine(Root, "wwwroot");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        Directory.CreateDirectory(WebRoot);
        builder.UseSetting("ConnectionStrings:Default", "Data Source=" + Path.Combine(Root, "site.db"));
        builder.UseWebRoot(WebRoot);
        foreach (var setting in StandIn.Settings)
            builder.UseSetting(setting.Key, setting.Value);
        builder.ConfigureTestServices(services =>
            services.Remove(services.Single(s => s.ImplementationType?.Name == "QuartzHostedService")));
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

    /// <summary>
    /// Posts the body as JSON, or nothing where there is none, and reads the JSON reply.
    /// </summary>
    public static async Task<JToken> Post(HttpClient client, string url, object body = null) =>
        await Json(body == null ? await client.PostAsync(url, null) : await client.PostAsJsonAsync(url, body));

    public static async Task<JToken> Json(HttpResponseMessage response)
    {
        var body = await response.Content.ReadAsStringAsync();
        Assert.True(response.IsSuccessStatusCode, $"{(int)response.StatusCode}: {body}");
        return JToken.Parse(body);
    }
}
