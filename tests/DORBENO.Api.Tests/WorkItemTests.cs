/*
 * Checks which work items a user can list and the path create, clone, forward, rename and sign,
 * along with the tracking records that path leaves. It also covers refusals for missing rights or
 * a wrong connection, locking between two users, and admin-only deletion. AddWorkItem inserts an
 * item straight into a workflow's first queue, together with one tracking record and one
 * signature. That gives three rows, which the delete test counts. Json asserts 200 before parsing,
 * so every call wrapped in it must succeed.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DORBENO.Core.Entities;
using static DORBENO.Core.Enums.ATRightAllowRight;

namespace DORBENO.Api.Tests;

public class WorkItemTests(TestHost host) : IClassFixture<TestHost>
{
    /// <summary>
    /// The item is saved first so that item.Id exists for the tracking record and signature, which
    /// Db saves afterwards. A non-null lockedBy inserts the item already locked.
    /// </summary>
    private int AddWorkItem(SeededWorkflow flow, string? lockedBy = null) => host.Db(db =>
    {
        var item = new WorkItem { Name = "Invoice 7", ProcessId = flow.ProcessId, QueueId = flow.FirstQueueId, CreatedBy = "x", LockedBy = lockedBy };
        db.WorkItems.Add(item);
        db.SaveChanges();
        db.TrackingRecords.Add(new TrackingRecord { WorkItemId = item.Id, Action = "Created" });
        db.Signatures.Add(new Signature { WorkItemId = item.Id, UserName = "x" });
        return item.Id;
    });

    private static async Task<JsonElement> Json(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    [Fact]
    public async Task QueueListAndInbox_ShowItemsOfViewableQueuesOnly()
    {
        var flow = host.SeedWorkflow(TestHost.UserGroup, View);
        var hidden = host.SeedWorkflow(Guid.NewGuid(), View);
        var id = AddWorkItem(flow);
        var hiddenId = AddWorkItem(hidden);
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        // The item list of a viewable queue holds only the item added to it.
        var list = await Json(await client.GetAsync($"/api/WorkItem?queueId={flow.FirstQueueId}"));
        Assert.Equal(id, list.EnumerateArray().Single().GetProperty("id").GetInt32());
        // A queue the user can't view gives 401, not an empty list.
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync($"/api/WorkItem?queueId={hidden.FirstQueueId}")).StatusCode);

        // The inbox spans all viewable queues and carries the process and queue names.
        var inbox = (await Json(await client.GetAsync("/api/WorkItem/inbox"))).EnumerateArray().ToList();
        var entry = inbox.Single(e => e.GetProperty("id").GetInt32() == id);
        Assert.Equal("Invoices", entry.GetProperty("processName").GetString());
        Assert.Equal("Inbox", entry.GetProperty("queueName").GetString());
        Assert.DoesNotContain(inbox, e => e.GetProperty("id").GetInt32() == hiddenId);
    }

    [Fact]
    public async Task CreateCloneForwardRenameSign_WriteTrackingRecordsInOrder()
    {
        // The user's group gets Create, Forward and Sign but not View, and every call below still
        // succeeds.
        var flow = host.SeedWorkflow(TestHost.UserGroup, Create, Forward, Sign);
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        var created = await Json(await client.PostAsJsonAsync("/api/WorkItem/create", new { processId = flow.ProcessId, name = "Offer" }));
        var id = created.GetProperty("responseModel").GetProperty("id").GetInt32();
        // A new item starts in Inbox, the queue with Order 1.
        Assert.Equal(flow.FirstQueueId, created.GetProperty("responseModel").GetProperty("queueId").GetInt32());

        // Clone answers with the bare item, not a responseModel wrapper. The copy gets a new id in
        // the same queue.
        var copy = await Json(await client.PostAsJsonAsync("/api/WorkItem/clone", new { workItemReferenceId = id }));
        var copyId = copy.GetProperty("id").GetInt32();
        Assert.NotEqual(id, copyId);
        Assert.Equal(flow.FirstQueueId, copy.GetProperty("queueId").GetInt32());

        // The only button for the copy in Inbox is the seeded manual connection to Approval.
        var button = (await Json(await client.GetAsync($"/api/Buttons?queueId={flow.FirstQueueId}&workItemReferenceId={copyId}"))).EnumerateArray().Single();
        Assert.Equal(flow.SecondQueueId, button.GetProperty("targetQueueId").GetInt32());
        Assert.Equal("Approval", button.GetProperty("targetQueueName").GetString());

        // The copy is locked before forwarding, and the forwarded item comes back unlocked in
        // Approval.
        Assert.Equal(HttpStatusCode.OK, (await client.PatchAsync($"/api/WorkItem/{copyId}/lock", null)).StatusCode);
        var forwarded = await Json(await client.PatchAsJsonAsync("/api/WorkItem/forward",
            new { workItemReferenceId = copyId, connectionId = button.GetProperty("connectionId").GetInt32() }));
        Assert.Equal(flow.SecondQueueId, forwarded.GetProperty("queueId").GetInt32());
        Assert.Equal(JsonValueKind.Null, forwarded.GetProperty("lockedBy").ValueKind);

        var renamed = await Json(await client.PatchAsJsonAsync("/api/WorkItem/rename", new { newName = "Offer B", workItemReferenceId = copyId }));
        Assert.Equal("Offer B", renamed.GetProperty("responseModel").GetProperty("name").GetString());

        // Signing is partial: the copy is signed and the unknown id 99999 is listed as not signed
        // instead of failing the call.
        var signed = await Json(await client.PostAsJsonAsync("/api/Signature/sign-workitem-list", new { workItemReferenceIds = new[] { copyId, 99999 } }));
        Assert.Equal(copyId, signed.GetProperty("signedWorkItemIds").EnumerateArray().Single().GetInt32());
        Assert.Equal(99999, signed.GetProperty("notSignedWorkItemIds").EnumerateArray().Single().GetInt32());

        async Task<string[]> Actions(int workItemId) => (await Json(await client.GetAsync($"/api/TrackingRecord/{workItemId}")))
            .EnumerateArray().Select(r => r.GetProperty("action").GetString()!).ToArray();
        // The original keeps only Created. The copy's history starts at Cloned, and locking and
        // renaming add nothing, so it holds exactly Cloned, Forwarded and Signed.
        Assert.Equal(["Created"], await Actions(id));
        Assert.Equal(["Cloned", "Forwarded", "Signed"], await Actions(copyId));
    }

    [Fact]
    public async Task MissingRightsAndWrongConnection_AreRefused()
    {
        // View only, so every write below must be refused.
        var flow = host.SeedWorkflow(TestHost.UserGroup, View);
        var id = AddWorkItem(flow);
        var client = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        // Create answers 200 and reports the refusal in the body's code field. Clone, buttons and
        // forward answer with HTTP 401 instead.
        var created = await Json(await client.PostAsJsonAsync("/api/WorkItem/create", new { processId = flow.ProcessId, name = "x" }));
        Assert.Equal(2, created.GetProperty("code").GetInt32()); // ResponseCode.Unauthorized
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.PostAsJsonAsync("/api/WorkItem/clone", new { workItemReferenceId = id })).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized, (await client.GetAsync($"/api/Buttons?queueId={flow.FirstQueueId}")).StatusCode);
        Assert.Equal(HttpStatusCode.Unauthorized,
            (await client.PatchAsJsonAsync("/api/WorkItem/forward", new { workItemReferenceId = id, connectionId = flow.ConnectionId })).StatusCode);

        var admin = await host.SignInAsync();
        // Grants the admin group Forward on the second queue only, so the forward below passes the
        // rights check. It then fails because the seeded connection starts at the first queue.
        host.Db(db => { db.Rights.Add(new Right { GroupGuid = TestHost.AdminGroup, QueueId = flow.SecondQueueId, AllowRight = Forward }); return 0; });
        // Find returns a tracked item, so Db saves the changed QueueId; the lambda's value is just
        // the assigned id.
        host.Db(db => db.WorkItems.Find(id)!.QueueId = flow.SecondQueueId);
        Assert.Equal(HttpStatusCode.BadRequest,
            (await admin.PatchAsJsonAsync("/api/WorkItem/forward", new { workItemReferenceId = id, connectionId = flow.ConnectionId })).StatusCode);
    }

    [Fact]
    public async Task LockHeldByAnotherUser_BlocksLockForwardAndSign()
    {
        // The user's group holds Forward and Sign, so the refusals below follow from the admin's
        // lock.
        var flow = host.SeedWorkflow(TestHost.UserGroup, Forward, Sign);
        var id = AddWorkItem(flow);
        var admin = await host.SignInAsync();
        var user = await host.SignInAsync(TestHost.User, TestHost.UserPassword);

        Assert.Equal(HttpStatusCode.OK, (await admin.PatchAsync($"/api/WorkItem/{id}/lock", null)).StatusCode);
        // isWorkitemLocked is true for a user other than the holder and false for the holder.
        Assert.True((await Json(await user.GetAsync($"/api/WorkItem/{id}/isWorkitemLocked"))).GetBoolean());
        Assert.False((await Json(await admin.GetAsync($"/api/WorkItem/{id}/isWorkitemLocked"))).GetBoolean());
        // An unknown item gives 400 here, not 404.
        Assert.Equal(HttpStatusCode.BadRequest, (await user.GetAsync("/api/WorkItem/99999/isWorkitemLocked")).StatusCode);
        // With the item locked by the admin, the user's lock gives 400, forward gives 409, and
        // signing lists the item as not signed.
        Assert.Equal(HttpStatusCode.BadRequest, (await user.PatchAsync($"/api/WorkItem/{id}/lock", null)).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict,
            (await user.PatchAsJsonAsync("/api/WorkItem/forward", new { workItemReferenceId = id, connectionId = flow.ConnectionId })).StatusCode);
        var signed = await Json(await user.PostAsJsonAsync("/api/Signature/sign-workitem-list", new { workItemReferenceIds = new[] { id } }));
        Assert.Equal(id, signed.GetProperty("notSignedWorkItemIds").EnumerateArray().Single().GetInt32());

        Assert.Equal(HttpStatusCode.OK, (await admin.PatchAsync($"/api/WorkItem/{id}/unlock", null)).StatusCode);
        // Unlocking an item that isn't locked gives 400.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PatchAsync($"/api/WorkItem/{id}/unlock", null)).StatusCode);
    }

    [Fact]
    public async Task Delete_IsAdminOnlyAndAllOrNothing()
    {
        // No rights are seeded, because deletion depends only on being admin.
        var flow = host.SeedWorkflow(TestHost.UserGroup);
        var id = AddWorkItem(flow);
        var admin = await host.SignInAsync();
        // Counts the item plus its tracking records and signatures; after AddWorkItem this is 3.
        int Rows() => host.Db(db => db.WorkItems.Count(w => w.Id == id) + db.TrackingRecords.Count(r => r.WorkItemId == id) + db.Signatures.Count(s => s.WorkItemId == id));

        Assert.Equal(HttpStatusCode.Forbidden,
            (await (await host.SignInAsync(TestHost.User, TestHost.UserPassword)).PostAsJsonAsync("/api/WorkItem/delete", new[] { id })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("/api/WorkItem/delete", Array.Empty<int>())).StatusCode);
        // A list with one unknown id is refused as a whole, and the existing item keeps all 3
        // rows.
        Assert.Equal(HttpStatusCode.BadRequest, (await admin.PostAsJsonAsync("/api/WorkItem/delete", new[] { id, 99999 })).StatusCode);
        Assert.Equal(3, Rows());

        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync("/api/WorkItem/delete", new[] { id })).StatusCode);
        // A valid delete removes the item together with its tracking records and signatures.
        Assert.Equal(0, Rows());
    }
}
