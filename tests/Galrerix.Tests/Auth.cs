/*
 * Helpers that give tests signed-in HTTP clients. CreateUser makes an Identity user through a
 * scoped UserManager. SignedIn then logs that user in through the JSON Login endpoint and attaches
 * the returned JWT as a Bearer header. Admin instead goes through the admin setup page and form
 * sign-in and relies on the client's cookies.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.DependencyInjection;
using RalroVan.Domain.Entities.User;

namespace Galrerix.Tests;

/// <summary>
/// A user made through Identity, and a client that carries the token Login issued for it.
/// </summary>
public static class Auth
{
    /// <summary>
    /// Must satisfy the site's Identity password rules, or the assertion in CreateUser fails.
    /// </summary>
    public const string Password = "Pass#word1";

    public static async Task<string> CreateUser(SiteFactory site, string phoneNumber, params string[] roles)
    {
        using var scope = site.Services.CreateScope();
        var users = scope.ServiceProvider.GetRequiredService<UserManager<UserApp>>();
        // The phone number doubles as the user name, so both Login and the phone lookup in
        // UserController find this user.
        var user = new UserApp { UserName = phoneNumber, PhoneNumber = phoneNumber, FullName = "کاربر " + phoneNumber };
        Assert.True((await users.CreateAsync(user, Password)).Succeeded);
        // The results of AddToRoleAsync are not checked. The roles named must already exist, such
        // as admin and Seller seeded by DataBaseContext.
        foreach (var role in roles)
            await users.AddToRoleAsync(user, role);
        return user.Id;
    }

    public static async Task<string> Login(HttpClient client, string userName, string password = Password)
    {
        var reply = await SiteFactory.Json(await client.PostAsJsonAsync("/api/User/Login", new { UserName = userName, Password = password }));
        // Returns null when IsSuccess is false, because Login answers failures with status 200
        // too.
        return (bool)reply["isSuccess"] ? (string)reply["data"] : null;
    }

    public static async Task<(HttpClient Client, string UserId)> SignedIn(SiteFactory site, string phoneNumber, params string[] roles)
    {
        var id = await CreateUser(site, phoneNumber, roles);
        var client = site.CreateClient();
        // The scheme name is Bearer, matching the tokens that UserController issues.
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", await Login(client, phoneNumber));
        return (client, id);
    }

    /// <summary>
    /// A client that carries the cookie of the admin that /set-admin creates.
    /// </summary>
    public static async Task<HttpClient> Admin(SiteFactory site)
    {
        var client = site.CreateClient();
        // The setup page runs first so the admin account exists before the form sign-in.
        await client.GetAsync("/set-admin");
        var signIn = await client.PostAsync("/r-a-admin", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["UserName"] = "adminad", ["Password"] = "<ADMIN_PASSWORD>"
        }));
        signIn.EnsureSuccessStatusCode();
        // The factory client follows redirects and keeps cookies, so landing on /Admincp shows the
        // sign-in succeeded and the cookie is now held by this client.
        Assert.Equal("/Admincp", signIn.RequestMessage.RequestUri.AbsolutePath);
        return client;
    }
}
