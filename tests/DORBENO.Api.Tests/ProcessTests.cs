/*
 * Exercises the process, queue, permission, template, rights and connection endpoints over HTTP,
 * signing in as the admin or the plain user and seeding rows through TestHost. All tests in the
 * class share one TestHost through the class fixture, so one database collects the rows of every
 * test. For that reason, most checks look for expected ids being present or absent rather than
 * comparing whole lists. Exact lists are compared only where the result is scoped to a single
 * freshly seeded process.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;

namespace DORBENO.Api.Tests;

public class ProcessTests(TestHost host) : IClassFixture<TestHost>
{
    /// <summary>
    /// Fails unless the call returns 200, then parses the body as an untyped JSON element so any
    /// camel-case property can be read.
    /// </summary>
    private static async Task<JsonElement> GetJsonAsync(HttpClient client, string url)
    {
        var response = await client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>
    /// Reads one integer property from each object of a JSON array; for example [{"id":4},{"id":7}]
    /// with "id" gives [4, 7].
    /// </summary>
    private static int[] Ints(JsonElement array, string property) =>
        array.EnumerateArray().Select(e => e.GetProperty(property).GetInt32()).ToArray();

    [Fact]
    public async Task ProcessList_ShowsViewableProcessesAndFiltersLatestVersion()
    {
        // Version 1 is viewable by the user's group. A second row with the same ProcessGuid and
        // Version 2 follows, so the latest-version filter has something to drop.
        var first = host.SeedWorkflow(TestHost.UserGroup, ATRightAllowRight.View);
        // Db saves after the lambda returns, so second.Id is assigned by the time the next line
        // reads it.
        var second = host.Db(db => db.Processes.Add(new Process { ProcessGuid = first.ProcessGuid, Name = "Invoices", Version = 2 }).Entity);
        // Rights point at a process row id, so version 2 needs its own View right for the user's
        // group.
        host.Db(db => db.Rights.Add(new Right { GroupGuid = TestHost.UserGroup, ProcessId = second.Id, AllowRight = ATRightAllowRight.View }));
        var hidden = host.SeedWorkflow(TestHost.AdminGroup, ATRightAllowRight.View);
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        var all = Ints(await GetJsonAsync(client, "/api/Process/list?latestVersion=false"), "id");
        // With latestVersion=true only version 2 of the shared ProcessGuid may appear; with false
        // both versions do.
        var latest = Ints(await GetJsonAsync(client, "/api/Process/list?latestVersion=true"), "id");

        Assert.Contains(first.ProcessId, all);
        Assert.Contains(second.Id, all);
        Assert.DoesNotContain(hidden.ProcessId, all);
        Assert.Contains(second.Id, latest);
        Assert.DoesNotContain(first.ProcessId, latest);
    }

    [Fact]
    public async Task Queues_ListViewableQueuesOnlyAndNotFoundForUnknownProcess()
    {
        var seeded = host.SeedWorkflow(TestHost.UserGroup, ATRightAllowRight.View);
        var hidden = host.SeedWorkflow(TestHost.AdminGroup, ATRightAllowRight.View);
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        var queues = await GetJsonAsync(client, $"/api/Queue/{seeded.ProcessId}");
        Assert.Equal("Invoices", queues.GetProperty("processName").GetString());
        // Queue ids come back in seeded order: Inbox (Order 1), then Approval (Order 2).
        Assert.Equal(new[] { seeded.FirstQueueId, seeded.SecondQueueId }, Ints(queues.GetProperty("queues"), "id"));
        // A process the user can't view still answers 200 but with an empty queue list, whereas an
        // unknown id gives 404.
        Assert.Empty(Ints((await GetJsonAsync(client, $"/api/Queue/{hidden.ProcessId}")).GetProperty("queues"), "id"));
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Queue/99999")).StatusCode);
    }

    [Fact]
    public async Task Permissions_GiveTheUsersRightsAndNotFoundForUnknownProcess()
    {
        var seeded = host.SeedWorkflow(TestHost.UserGroup, ATRightAllowRight.View, ATRightAllowRight.Edit);
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        var rights = await GetJsonAsync(client, $"/api/Process/{seeded.ProcessId}/permissions");

        // The two seeded rights come back as the integers 0 and 2; sorting makes the check
        // independent of the order the server uses.
        Assert.Equal(new[] { 0, 2 }, rights.EnumerateArray().Select(r => r.GetInt32()).Order());
        Assert.Equal(HttpStatusCode.NotFound, (await client.GetAsync("/api/Process/99999/permissions")).StatusCode);
    }

    [Fact]
    public async Task Templates_LimitReplacesAllowedSetAndDefaultIsUnique()
    {
        var seeded = host.SeedWorkflow(TestHost.UserGroup, ATRightAllowRight.View);
        // Templates are inserted directly; Db saves after the lambda returns, so the Ids of the
        // returned entities are set when read below.
        var templates = host.Db(db =>
        {
            var added = new[] { "Invoice", "Receipt", "Contract" }.Select(n => new DocumentTemplate { Name = n }).ToArray();
            db.DocumentTemplates.AddRange(added);
            return added;
        });
        var (t1, t2, t3) = (templates[0].Id, templates[1].Id, templates[2].Id);
        // Builds one request item; the process is identified by its ProcessGuid, not its row id.
        object Item(int id, bool isDefault = false) =>
            new { processId = seeded.ProcessGuid, groupId = TestHost.UserGroup, documentTemplateId = id, isDefault };
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);
        // Renders the allowed templates as sorted "id:isDefault" pairs, e.g. "5:True,6:False", so
        // a whole set compares as one string.
        async Task<string> Allowed() => string.Join(",", (await GetJsonAsync(client, $"/api/Process/{seeded.ProcessId}/allowed-templates"))
            .EnumerateArray().Select(t => $"{t.GetProperty("documentTemplateId")}:{t.GetProperty("isDefault")}").Order());

        Assert.Equal(HttpStatusCode.OK, (await client.PatchAsJsonAsync("/api/Process/limit-template", new[] { Item(t1, true), Item(t2) })).StatusCode);
        Assert.Equal($"{t1}:True,{t2}:False", await Allowed());

        // Adding t3 as default keeps t1 and t2 but clears t1's default flag, so only one default
        // remains.
        Assert.Equal(HttpStatusCode.OK, (await client.PatchAsJsonAsync("/api/Process/template", Item(t3, true))).StatusCode);
        Assert.Equal($"{t1}:False,{t2}:False,{t3}:True", await Allowed());

        // A second limit call with only t2 replaces the whole set, dropping t1 and t3 instead of
        // merging.
        await client.PatchAsJsonAsync("/api/Process/limit-template", new[] { Item(t2) });
        Assert.Equal($"{t2}:False", await Allowed());
        // An empty list is refused with 400 rather than clearing every template.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PatchAsJsonAsync("/api/Process/limit-template", Array.Empty<object>())).StatusCode);
    }

    [Fact]
    public async Task Rights_AdminReplacesGroupRightsAndUserIsForbidden()
    {
        // No rights are seeded here; the admin sets them through the API below.
        var seeded = host.SeedWorkflow(TestHost.UserGroup);
        var admin = await host.SignInAsync();
        async Task<int[]> Rights(string url) => (await GetJsonAsync(admin, url)).GetProperty("responseModel")
            .GetProperty("rights").EnumerateArray().Select(r => r.GetInt32()).ToArray();
        var processUrl = $"/api/Rights/process?processId={seeded.ProcessId}&groupGuid={TestHost.UserGroup}";

        await admin.PostAsJsonAsync("/api/Rights", new { groupGuid = TestHost.UserGroup, processId = seeded.ProcessId, rights = new[] { 0, 1 } });
        Assert.Equal(new[] { 0, 1 }, await Rights(processUrl));
        // Posting {2} after {0,1} leaves only {2}, because each post replaces the group's rights
        // on that process.
        await admin.PostAsJsonAsync("/api/Rights", new { groupGuid = TestHost.UserGroup, processId = seeded.ProcessId, rights = new[] { 2 } });
        Assert.Equal(new[] { 2 }, await Rights(processUrl));
        // The same endpoint with queueId instead of processId sets rights on a queue.
        var set = await admin.PostAsJsonAsync("/api/Rights", new { groupGuid = TestHost.UserGroup, queueId = seeded.FirstQueueId, rights = new[] { 4 } });
        Assert.Equal(HttpStatusCode.OK, set.StatusCode);
        Assert.Equal(new[] { 4 }, await Rights($"/api/Rights/queue?queueId={seeded.FirstQueueId}&groupGuid={TestHost.UserGroup}"));

        var user = await host.SignInAsync(TestHost.User, TestHost.UserPassword);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync(processUrl)).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await user.GetAsync("/api/Connection/list?connectionType=Manual")).StatusCode);
    }

    [Fact]
    public async Task Connections_ListThoseOfTheTypeInViewableProcesses()
    {
        // One workflow is viewable by the admin group, the other only by a freshly generated group
        // GUID.
        var seeded = host.SeedWorkflow(TestHost.AdminGroup, ATRightAllowRight.View);
        var hidden = host.SeedWorkflow(Guid.NewGuid(), ATRightAllowRight.View);
        var admin = await host.SignInAsync();

        var manual = (await GetJsonAsync(admin, "/api/Connection/list?connectionType=Manual")).GetProperty("responseModel");
        var automatic = (await GetJsonAsync(admin, "/api/Connection/list?connectionType=Automatic")).GetProperty("responseModel");

        // Single fails if the seeded connection is listed twice or not at all; its names come from
        // the source and target queues.
        var connection = manual.EnumerateArray().Single(c => c.GetProperty("id").GetInt32() == seeded.ConnectionId);
        Assert.Equal("Inbox", connection.GetProperty("sourceQueueName").GetString());
        Assert.Equal("Approval", connection.GetProperty("targetQueueName").GetString());
        Assert.DoesNotContain(hidden.ConnectionId, Ints(manual, "id"));
        // The seeded connection is manual, so the Automatic list must not include it.
        Assert.DoesNotContain(seeded.ConnectionId, Ints(automatic, "id"));
    }
}
