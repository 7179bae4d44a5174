/*
 * Runs the authentication endpoints end to end through HTTP clients from the TestHost class
 * fixture: sign-in, token refresh, logout, the Swagger page and document, and the correlation id
 * header. Login results are read as JSON elements, and their userId, accessToken and refreshToken
 * feed the later calls. xUnit gives every test in the class the same TestHost instance, so each
 * test that needs tokens signs in itself.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Security.Claims;
using System.Text.Json;

namespace DORBENO.Api.Tests;

public class AuthenticationTests(TestHost host) : IClassFixture<TestHost>
{
    [Fact]
    public async Task Login_GivesTokensWithEmailAndOneRolePerGroup()
    {
        var login = await host.LoginAsync();

        Assert.True(login.GetProperty("userId").GetInt32() > 0);
        Assert.False(string.IsNullOrEmpty(login.GetProperty("refreshToken").GetString()));
        // ReadJwtToken only decodes the token and does not check its signature or lifetime, which
        // is enough because only the claims are tested.
        var token = new JwtSecurityTokenHandler().ReadJwtToken(login.GetProperty("accessToken").GetString());
        Assert.Equal(TestHost.AdminEmail, token.Claims.Single(c => c.Type == "email").Value);
        // Both the short "role" type and the ClaimTypes.Role URI are accepted, so the check passes
        // whichever form the token carries; Order sorts the values so claim order does not matter.
        var roles = token.Claims.Where(c => c.Type is "role" or ClaimTypes.Role).Select(c => c.Value).Order();
        // There is one role per directory group, so the default user must have exactly these two
        // groups.
        Assert.Equal(new[] { "PDAdminGroup", "PDUserGroup" }, roles);
    }

    [Theory]
    [InlineData("admin", "wrong", HttpStatusCode.Unauthorized)]
    [InlineData("", "Admin#2026", HttpStatusCode.BadRequest)]
    public async Task Login_RefusesWrongPasswordAndEmptyFields(string userName, string password, HttpStatusCode expected)
    {
        // The two cases fail at different stages: a wrong password gives 401, and an empty user
        // name is refused as a bad request.
        var response = await host.CreateClient().PostAsJsonAsync("/api/Authentication/login", new { userName, password });

        Assert.Equal(expected, response.StatusCode);
    }

    [Fact]
    public async Task Refresh_GivesNewPairAndRefusesTheOldRefreshToken()
    {
        var login = await host.LoginAsync(TestHost.User, TestHost.UserPassword);
        var body = new { userId = login.GetProperty("userId").GetInt32(), refreshToken = login.GetProperty("refreshToken").GetString() };
        var client = host.CreateClient();

        // Without the bearer header the refresh is refused even with a valid refresh token, so a
        // refresh also needs a signed-in caller.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("/api/Authentication/refresh", body)).StatusCode);

        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.GetProperty("accessToken").GetString());
        var refreshed = await client.PostAsJsonAsync("/api/Authentication/refresh", body);
        Assert.Equal(HttpStatusCode.OK, refreshed.StatusCode);
        var pair = await refreshed.Content.ReadFromJsonAsync<JsonElement>();
        Assert.NotEqual(body.refreshToken, pair.GetProperty("refreshToken").GetString());
        Assert.False(string.IsNullOrEmpty(pair.GetProperty("accessToken").GetString()));

        // The first refresh token has been replaced and is now refused even with the bearer
        // header, so each refresh token works only once.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("/api/Authentication/refresh", body)).StatusCode);
    }

    [Fact]
    public async Task Logout_InvalidatesRefreshTokenAndRefusesUnknownUser()
    {
        var login = await host.LoginAsync();
        var userId = login.GetProperty("userId").GetInt32();
        var client = host.CreateClient();
        client.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", login.GetProperty("accessToken").GetString());

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/api/Authentication/logout", new { userId })).StatusCode);
        var refresh = await client.PostAsJsonAsync("/api/Authentication/refresh",
            new { userId, refreshToken = login.GetProperty("refreshToken").GetString() });
        Assert.Equal(HttpStatusCode.Unauthorized, refresh.StatusCode);
        // 99999 is taken as an id that no user has; logout answers 404 for it even though the
        // caller is signed in.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("/api/Authentication/logout", new { userId = 99999 })).StatusCode);
    }

    [Fact]
    public async Task Swagger_ServesUiAndDocumentWithBearerScheme()
    {
        var client = host.CreateClient();

        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("/swagger/index.html")).StatusCode);
        var document = await client.GetStringAsync("/swagger/v1/swagger.json");
        // This is a plain text search for the quoted word, not a parse of the document.
        Assert.Contains("\"Bearer\"", document);
    }

    [Fact]
    public async Task EveryResponse_CarriesCorrelationId()
    {
        var client = host.CreateClient();
        var request = new HttpRequestMessage(HttpMethod.Get, "/swagger/v1/swagger.json");
        request.Headers.Add("X-Correlation-ID", "abc-123");

        var echoed = await client.SendAsync(request);
        // This login is invalid on purpose and sends no header, which shows that a generated id is
        // added even to an error response.
        var generated = await client.PostAsJsonAsync("/api/Authentication/login", new { userName = "", password = "" });

        Assert.Equal("abc-123", echoed.Headers.GetValues("X-Correlation-ID").Single());
        // A header the client sends is echoed back unchanged; when none is sent, the value must
        // parse as a Guid.
        Assert.True(Guid.TryParse(generated.Headers.GetValues("X-Correlation-ID").Single(), out _));
    }
}
