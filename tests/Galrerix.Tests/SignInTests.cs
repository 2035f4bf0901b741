/*
 * Checks the sign-in API's failure cases and the claim order of the token it issues by decoding
 * the payload, then checks that an expert report is stored under the calling user's id.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Security.Claims;

namespace Galrerix.Tests;

/// <summary>
/// Job 16, the sign-in API, and job 21, which reads the caller from the token's last claim.
/// </summary>
public class SignInTests(SiteFactory site) : IClassFixture<SiteFactory>
{
    [Fact]
    public async Task LoginIssuesATokenInClaimOrder()
    {
        // The user gets two roles, and CreateUser returns the id that the token's NameIdentifier
        // must carry.
        var id = await Auth.CreateUser(site, "09120000001", "Seller", "admin");
        var client = site.CreateClient();
        // A wrong password and an unknown user both give no token, while a body with no password
        // fails model binding with 400.
        Assert.Null(await Auth.Login(client, "09120000001", "wrong"));
        Assert.Null(await Auth.Login(client, "nobody"));
        Assert.Equal(400, (int)(await client.PostAsJsonAsync("/api/User/Login", new { UserName = "x" })).StatusCode);

        var token = await Auth.Login(client, "09120000001");
        // The JWT payload is base64url, so '-' and '_' are mapped back to '+' and '/' before
        // decoding.
        var payload = token.Split('.')[1].Replace('-', '+').Replace('_', '/');
        // Padding rounds up to a multiple of 4: length 22 gets (4 − 2) % 4 = 2 '=' signs, and
        // length 24 gets (4 − 0) % 4 = 0.
        var json = JsonDocument.Parse(Convert.FromBase64String(payload.PadRight(payload.Length + (4 - payload.Length % 4) % 4, '=')));
        var names = json.RootElement.EnumerateObject().Select(p => p.Name).ToList();
        // Property order follows claim order: Name first, Role second and NameIdentifier last,
        // with "exp" present somewhere.
        Assert.Equal(ClaimTypes.Name, names.First());
        Assert.Equal(ClaimTypes.Role, names[1]);
        Assert.Equal(ClaimTypes.NameIdentifier, names.Last());
        Assert.Contains("exp", names);
        Assert.Equal(id, json.RootElement.GetProperty(ClaimTypes.NameIdentifier).GetString());
    }

    [Fact]
    public async Task ExpertReportIsStoredForTheCaller()
    {
        var c = site.Db(db => TestData.AddCatalogue(db));
        var form = new { ModelId = c.ModelId, CityId = c.CityId, FullName = "مریم", PhoneNumber = "09120000002", AddressDetail = "تهران" };
        // Without a token the request is refused with 401.
        Assert.Equal(401, (int)(await site.CreateClient().PostAsJsonAsync("/api/ExpertReport/RequestForCarExpertReport", form)).StatusCode);

        var (client, id) = await Auth.SignedIn(site, "09120000002");
        var reply = await SiteFactory.Json(await client.PostAsJsonAsync("/api/ExpertReport/RequestForCarExpertReport", form));
        Assert.True((bool)reply["isSuccess"]);
        // The single stored report must belong to the calling user's id.
        Assert.Equal(id, site.Db(db => db.RequestCarExpertReports.Single().UserAppId));
    }
}
