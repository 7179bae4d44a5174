/*
 * Covers the admin scheduling endpoints: schedule types, schedules with their tasks, task types,
 * run requests, status changes, the server registry and the refusal of a plain user. ScheduleBody
 * and TaskBody default to a valid enabled schedule of type 2 and a valid enabled task, so each
 * test overrides only the field it exercises. The creation helpers post through the API and read
 * the new id from the responseModel wrapper. Some checks read the stored rows through TestHost.Db
 * to see fields the API doesn't return. Tasks hang under a schedule, so a schedule is always
 * created first.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace DORBENO.Api.Tests;

public class ScheduleTests(TestHost host) : IClassFixture<TestHost>
{
    /// <summary>
    /// Type 2 is the one the types endpoint names Daily. startAt is the current UTC time.
    /// </summary>
    private static object ScheduleBody(int typeId = 2, bool enabled = true) =>
        new { name = "Nightly", description = "d", scheduleTypeId = typeId, startAt = DateTime.UtcNow, enabled, statusId = 1 };

    /// <summary>
    /// serverHostName stays null unless a test names a server, which then has to be registered.
    /// </summary>
    private static object TaskBody(int typeId = 1, int actionTypeId = 1, string? server = null, bool enabled = true) =>
        new { name = "Export", taskTypeId = typeId, taskActionTypeId = actionTypeId, parameters = "{}", order = 1, enabled, serverHostName = server };

    /// <summary>
    /// Parses the body without checking the status, so failure tests can read the body's code
    /// field.
    /// </summary>
    private static async Task<JsonElement> Json(HttpResponseMessage response) => await response.Content.ReadFromJsonAsync<JsonElement>();

    /// <summary>
    /// Throws rather than asserting if the response has no responseModel.id.
    /// </summary>
    private static async Task<int> CreateScheduleAsync(HttpClient client, bool enabled = true) =>
        (await Json(await client.PostAsJsonAsync("/admin/Schedules", ScheduleBody(enabled: enabled))))
            .GetProperty("responseModel").GetProperty("id").GetInt32();

    private static async Task<int> CreateTaskAsync(HttpClient client, int scheduleId, bool enabled = true) =>
        (await Json(await client.PostAsJsonAsync($"/admin/schedules/{scheduleId}/Tasks", TaskBody(enabled: enabled))))
            .GetProperty("responseModel").GetProperty("id").GetInt32();

    [Fact]
    public async Task ScheduleTypes_ListAndGetOne()
    {
        var client = await host.SignInAsync();

        // Exactly four schedule types are expected, and type 99 is unknown.
        Assert.Equal(4, (await client.GetFromJsonAsync<JsonElement>("/admin/schedules/types")).GetArrayLength());
        Assert.Equal("Daily", (await client.GetFromJsonAsync<JsonElement>("/admin/schedules/types/2")).GetProperty("name").GetString());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/admin/schedules/types/99")).StatusCode);
    }

    [Fact]
    public async Task Schedules_CreateListGetUpdateDelete()
    {
        var client = await host.SignInAsync();
        var id = await CreateScheduleAsync(client);
        // A task is attached so the delete below can prove that tasks go with their schedule.
        var taskId = await CreateTaskAsync(client, id);

        var list = await client.GetFromJsonAsync<JsonElement>("/admin/Schedules");
        Assert.Contains(list.GetProperty("responseModel").EnumerateArray(), s => s.GetProperty("id").GetInt32() == id);
        var details = await client.GetFromJsonAsync<JsonElement>($"/admin/Schedules/{id}");
        // Schedule details embed the schedule's tasks; the only one is the task just created.
        Assert.Equal(taskId, details.GetProperty("responseModel").GetProperty("tasks")[0].GetProperty("id").GetInt32());

        var updated = await Json(await client.PutAsJsonAsync($"/admin/Schedules/{id}", ScheduleBody(typeId: 3)));
        Assert.Equal(3, updated.GetProperty("responseModel").GetProperty("scheduleTypeId").GetInt32());

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"/admin/Schedules/{id}")).StatusCode);
        // Checked in the database: deleting the schedule also deleted its task.
        Assert.False(host.Db(db => db.ScheduleTasks.Any(t => t.Id == taskId)));
        // Once deleted, get, update and delete of the same id all give 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"/admin/Schedules/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync($"/admin/Schedules/{id}", ScheduleBody())).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/admin/Schedules/{id}")).StatusCode);
    }

    [Fact]
    public async Task CreateSchedule_UnknownTypeGivesBadRequestCode()
    {
        var client = await host.SignInAsync();

        var created = await Json(await client.PostAsJsonAsync("/admin/Schedules", ScheduleBody(typeId: 99)));

        // The unknown type is reported through the body's code field, which must equal 400; the
        // HTTP status itself isn't asserted.
        Assert.Equal((int)HttpStatusCode.BadRequest, created.GetProperty("code").GetInt32());
    }

    [Fact]
    public async Task ScheduleStatus_StoresEnabledAndStatus()
    {
        var client = await host.SignInAsync();
        var id = await CreateScheduleAsync(client);

        // enabled and statusId travel in the query string, and no body is sent.
        Assert.Equal(HttpStatusCode.OK, (await client.PatchAsync($"/admin/Schedules/{id}/status?enabled=false&statusId=2", null)).StatusCode);
        var schedule = host.Db(db => db.Schedules.Single(s => s.Id == id));
        Assert.False(schedule.Enabled);
        Assert.Equal(2, schedule.StatusId);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PatchAsync("/admin/Schedules/99999/status?enabled=true&statusId=1", null)).StatusCode);
    }

    [Fact]
    public async Task RunSchedule_RecordsRequest_DisabledOrUnknownGives404()
    {
        var client = await host.SignInAsync();
        var id = await CreateScheduleAsync(client);
        var disabled = await CreateScheduleAsync(client, enabled: false);

        // Running only stores a request time on the schedule, so the check is that RunRequestedAt
        // became non-null.
        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"/admin/Schedules/{id}/run", null)).StatusCode);
        Assert.NotNull(host.Db(db => db.Schedules.Single(s => s.Id == id).RunRequestedAt));
        // A disabled schedule answers 404 like an unknown one and gets no request time.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync($"/admin/Schedules/{disabled}/run", null)).StatusCode);
        Assert.Null(host.Db(db => db.Schedules.Single(s => s.Id == disabled).RunRequestedAt));
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync("/admin/Schedules/99999/run", null)).StatusCode);
    }

    [Fact]
    public async Task TaskTypes_ListTypesAndActionTypes()
    {
        var client = await host.SignInAsync();

        Assert.Equal(3, (await client.GetFromJsonAsync<JsonElement>("/admin/schedules/task-types")).GetArrayLength());
        Assert.Equal(3, (await client.GetFromJsonAsync<JsonElement>("/admin/schedules/task-types/actions")).GetArrayLength());
    }

    [Fact]
    public async Task Tasks_CreateListGetUpdateDelete()
    {
        var client = await host.SignInAsync();
        // Registers the host that the update below assigns to the task, because a task naming an
        // unregistered host is refused.
        await client.PostAsJsonAsync("/admin/Servers", new { hostName = "task-host", isActive = true });
        var scheduleId = await CreateScheduleAsync(client);
        var id = await CreateTaskAsync(client, scheduleId);
        var url = $"/admin/schedules/{scheduleId}/Tasks";

        // Exactly one task, since the schedule was created within this test.
        Assert.Equal(1, (await client.GetFromJsonAsync<JsonElement>(url)).GetProperty("responseModel").GetArrayLength());
        Assert.Equal("Export", (await client.GetFromJsonAsync<JsonElement>($"{url}/{id}")).GetProperty("responseModel").GetProperty("name").GetString());
        // The update switches the task type to 2 and links the registered server, whose host name
        // is echoed back.
        var updated = await Json(await client.PutAsJsonAsync($"{url}/{id}", TaskBody(typeId: 2, server: "task-host")));
        Assert.Equal("task-host", updated.GetProperty("responseModel").GetProperty("serverHostName").GetString());

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync($"{url}/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync($"{url}/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"{url}/{id}")).StatusCode);
        // An unknown schedule gives 404 both for listing and for creating tasks.
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/admin/schedules/99999/Tasks")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsJsonAsync("/admin/schedules/99999/Tasks", TaskBody())).StatusCode);
    }

    [Theory]
    [InlineData(99, 1, null)]
    [InlineData(1, 99, null)]
    [InlineData(1, 1, "no-such-host")]
    public async Task CreateTask_UnknownTypeActionOrServerGivesBadRequestCode(int typeId, int actionTypeId, string? server)
    {
        var client = await host.SignInAsync();
        var scheduleId = await CreateScheduleAsync(client);

        var created = await Json(await client.PostAsJsonAsync($"/admin/schedules/{scheduleId}/Tasks", TaskBody(typeId, actionTypeId, server)));

        // As with schedules, the failure is read from the body's code field.
        Assert.Equal((int)HttpStatusCode.BadRequest, created.GetProperty("code").GetInt32());
    }

    [Fact]
    public async Task RunTask_RecordsRequest_DisabledOrUnknownGives404()
    {
        var client = await host.SignInAsync();
        var scheduleId = await CreateScheduleAsync(client);
        var id = await CreateTaskAsync(client, scheduleId);
        var disabled = await CreateTaskAsync(client, scheduleId, enabled: false);
        var url = $"/admin/schedules/{scheduleId}/Tasks";

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsync($"{url}/{id}/run", null)).StatusCode);
        Assert.NotNull(host.Db(db => db.ScheduleTasks.Single(t => t.Id == id).RunRequestedAt));
        // A disabled task can't be run and answers 404 like an unknown id.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync($"{url}/{disabled}/run", null)).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.PostAsync($"{url}/99999/run", null)).StatusCode);
    }

    [Fact]
    public async Task Servers_CreateListGetUpdateDelete_DuplicateGives409()
    {
        var client = await host.SignInAsync();
        // Servers are addressed by host name in the later URLs.
        var server = new { hostName = "srv-01", description = "Batch", isActive = true };

        Assert.Equal(HttpStatusCode.OK, (await client.PostAsJsonAsync("/admin/Servers", server)).StatusCode);
        // Posting the same host name again gives 409.
        Assert.Equal(HttpStatusCode.Conflict, (await client.PostAsJsonAsync("/admin/Servers", server)).StatusCode);
        // A host name made only of whitespace is refused with 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/admin/Servers", new { hostName = " " })).StatusCode);
        var list = await client.GetFromJsonAsync<JsonElement>("/admin/Servers");
        Assert.Contains(list.GetProperty("responseModel").EnumerateArray(), s => s.GetProperty("hostName").GetString() == "srv-01");
        // The body carries no host name because the route names the server; description and
        // isActive are replaced.
        Assert.Equal(HttpStatusCode.OK, (await client.PutAsJsonAsync("/admin/Servers/srv-01", new { description = "Idle", isActive = false })).StatusCode);
        var details = await client.GetFromJsonAsync<JsonElement>("/admin/Servers/srv-01");
        Assert.False(details.GetProperty("responseModel").GetProperty("isActive").GetBoolean());

        Assert.Equal(HttpStatusCode.NoContent, (await client.DeleteAsync("/admin/Servers/srv-01")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/admin/Servers/srv-01")).StatusCode);
        // Updating a deleted server gives 404 even with a body that sets only isActive.
        Assert.Equal(HttpStatusCode.NotFound, (await client.PutAsJsonAsync("/admin/Servers/srv-01", new { isActive = true })).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync("/admin/Servers/srv-01")).StatusCode);
    }

    [Theory]
    [InlineData("/admin/Schedules")]
    [InlineData("/admin/schedules/task-types")]
    [InlineData("/admin/schedules/1/Tasks")]
    [InlineData("/admin/Servers")]
    public async Task UserGroupOnly_GetsForbidden(string url)
    {
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        Assert.Equal(HttpStatusCode.Forbidden, (await client.GetAsync(url)).StatusCode);
    }
}
