/*
 * Drives the admin report endpoints: create, list, read, update, delete, run stored SQL and switch
 * the active report. It also checks that non-admins and anonymous callers are refused. CreateAsync
 * is the shared way to make a report and returns the id from the responseModel wrapper. The list
 * and details endpoints answer with bare JSON instead.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace DORBENO.Api.Tests;

public class ReportTests(TestHost host) : IClassFixture<TestHost>
{
    /// <summary>
    /// Throws on any non-success status; the default SQL is a trivial query that every test can
    /// store.
    /// </summary>
    private static async Task<int> CreateAsync(HttpClient client, string name, string sql = "SELECT 1")
    {
        var response = await client.PostAsJsonAsync("/admin/Reports", new { name, description = "d", sql });
        response.EnsureSuccessStatusCode();
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("responseModel").GetProperty("id").GetInt32();
    }

    [Fact]
    public async Task Reports_CreateListDetailsUpdateDelete()
    {
        var client = await host.SignInAsync();
        var id = await CreateAsync(client, "Queues");

        var list = await client.GetFromJsonAsync<JsonElement>("/admin/Reports");
        Assert.Contains(list.EnumerateArray(), r => r.GetProperty("id").GetInt32() == id);
        var updated = await client.PutAsJsonAsync($"/admin/Reports/{id}", new { name = "Renamed", description = "new", sql = "SELECT 2" });
        Assert.Equal(HttpStatusCode.OK, updated.StatusCode);
        var details = await client.GetFromJsonAsync<JsonElement>($"/admin/Reports/{id}/details");
        Assert.Equal("Renamed", details.GetProperty("name").GetString());
        Assert.Equal("SELECT 2", details.GetProperty("sql").GetString());

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/admin/Reports/{id}")).StatusCode);
        // After deletion the id gives 404, while id 0 is rejected with 400.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/admin/Reports/{id}/details")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/admin/Reports/0/details")).StatusCode);
    }

    [Theory]
    [InlineData("{\"sql\":\"SELECT 1\"}")]
    [InlineData("{\"name\":\"No SQL\",\"sql\":\"\"}")]
    public async Task Create_WithoutNameOrSql_Gives400FromValidator(string body)
    {
        var client = await host.SignInAsync();

        var response = await client.PostAsync("/admin/Reports", new StringContent(body, System.Text.Encoding.UTF8, "application/json"));

        Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        Assert.Contains("must not be empty", await response.Content.ReadAsStringAsync());
    }

    [Fact]
    public async Task Run_ReturnsColumnsAndRowsOfStoredSql()
    {
        var client = await host.SignInAsync();
        var seeded = host.SeedWorkflow(TestHost.AdminGroup);
        // "Order" is quoted because ORDER is an SQL keyword. The WHERE clause limits rows to this
        // test's process, since the shared database holds other workflows.
        var id = await CreateAsync(client, "Queues", $"SELECT Name, \"Order\" FROM Queues WHERE ProcessId = {seeded.ProcessId} ORDER BY \"Order\"");

        var result = await client.GetFromJsonAsync<JsonElement>($"/admin/Reports/{id}/run");

        Assert.Equal(["Name", "Order"], result.GetProperty("columns").EnumerateArray().Select(c => c.GetString()));
        // Each row is a JSON array with values in column order, so strings and numbers keep their
        // JSON types.
        Assert.Equal("[[\"Inbox\",1],[\"Approval\",2]]", result.GetProperty("rows").GetRawText());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/admin/Reports/99999/run")).StatusCode);
        var broken = await CreateAsync(client, "Broken", "SELECT * FROM NoSuchTable");
        // SQL that fails at run time gives 500 even though storing it succeeded.
        Assert.Equal(HttpStatusCode.InternalServerError, (await client.GetAsync($"/admin/Reports/{broken}/run")).StatusCode);
    }

    [Fact]
    public async Task MakeActive_LeavesOnlyThatReportActive()
    {
        var client = await host.SignInAsync();
        var first = await CreateAsync(client, "First");
        var second = await CreateAsync(client, "Second");

        // Activating the second report after the first must deactivate the first, leaving exactly
        // one active report among all reports in the shared database.
        await client.PatchAsync($"/admin/Reports/{first}/make-active", null);
        var response = await client.PatchAsync($"/admin/Reports/{second}/make-active", null);

        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var active = (await client.GetFromJsonAsync<JsonElement>("/admin/Reports")).EnumerateArray()
            .Where(r => r.GetProperty("isActive").GetBoolean()).Select(r => r.GetProperty("id").GetInt32());
        Assert.Equal([second], active);
    }

    [Fact]
    public async Task Reports_RefuseNonAdminWith403AndAnonymousWith401()
    {
        var user = await host.SignInAsync(TestHost.User, TestHost.UserPassword);
        // Lists every admin report route with its HTTP method. Requests are sent without bodies,
        // and each must answer 403.
        var calls = new (HttpMethod Method, string Url)[]
        {
            (HttpMethod.Get, "/admin/Reports"), (HttpMethod.Get, "/admin/Reports/1/details"), (HttpMethod.Get, "/admin/Reports/1/run"),
            (HttpMethod.Patch, "/admin/Reports/1/make-active"), (HttpMethod.Post, "/admin/Reports"),
            (HttpMethod.Put, "/admin/Reports/1"), (HttpMethod.Delete, "/admin/Reports/1"),
        };

        foreach (var (method, url) in calls)
        {
            Assert.Equal(HttpStatusCode.Forbidden, (await user.SendAsync(new HttpRequestMessage(method, url))).StatusCode);
        }
        // A client without a bearer token gets 401 instead of 403.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.CreateClient().GetAsync("/admin/Reports")).StatusCode);
    }
}
