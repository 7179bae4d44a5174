/*
 * Tests the document template and document endpoints and checks their effects both through the API
 * and through the data context's sets. Most tests start with Seed. It calls host.SeedWorkflow for
 * TestHost.UserGroup with the given rights, then stores a template with one "Amount" field, a work
 * item in that workflow's first queue, and a document "scan" whose field value is "10". The
 * returned ids drive the HTTP calls. Regular-user calls go through User() and admin calls through
 * host.SignInAsync(). Json asserts a 200 before it reads the body, so any failing call in a chain
 * stops the test there.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;

namespace DORBENO.Api.Tests;

public class DocumentTests(TestHost host) : IClassFixture<TestHost>
{
    /// <summary>
    /// All grants View, Edit and Delete but not Create; the clone test adds Create to it.
    /// </summary>
    private static readonly ATRightAllowRight[] All = [ATRightAllowRight.View, ATRightAllowRight.Edit, ATRightAllowRight.Delete];

    private record Seeded(int WorkItemId, int TemplateId, int FieldId, int DocumentId);

    /// <summary>A work item of the user's group with one template and one document of it.</summary>
    private Seeded Seed(ATRightAllowRight[] rights, string? lockedBy = null)
    {
        var flow = host.SeedWorkflow(TestHost.UserGroup, rights);
        // The template and work item are saved first so that their generated ids exist before the
        // document that refers to both is built; template.Fields[0].Id is also only set after that
        // first SaveChanges.
        return host.Db(db =>
        {
            var template = new DocumentTemplate { Name = "Invoice", Fields = { new DocumentTemplateField { Name = "Amount", FieldType = "number" } } };
            // Setting LockedBy to someone other than the regular user makes the item locked
            // against that user, which the lock checks in
            // Changes_NeedRightsAndRefuseLockByAnotherUser depend on.
            var item = new WorkItem { Name = "WI", ProcessId = flow.ProcessId, QueueId = flow.FirstQueueId, CreatedBy = "x", LockedBy = lockedBy };
            db.AddRange(template, item);
            db.SaveChanges();
            var document = new Document { WorkItemId = item.Id, DocumentTemplateId = template.Id, Name = "scan", Content = [1, 2] };
            document.FieldValues.Add(new DocumentFieldValue { DocumentTemplateFieldId = template.Fields[0].Id, Value = "10" });
            db.Documents.Add(document);
            db.SaveChanges();
            return new Seeded(item.Id, template.Id, template.Fields[0].Id, document.Id);
        });
    }

    private Task<HttpClient> User() => host.SignInAsync(TestHost.User, TestHost.UserPassword);

    /// <summary>Asserts 200 and reads the JSON body, if any.</summary>
    private static async Task<JsonElement> Json(Task<HttpResponseMessage> call)
    {
        var response = await call;
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        var body = await response.Content.ReadAsStringAsync();
        // An empty body returns default(JsonElement), whose ValueKind is Undefined; callers that
        // only need the 200 ignore the result.
        return body == "" ? default : JsonDocument.Parse(body).RootElement;
    }

    [Fact]
    public async Task Templates_CreateListGetUpdateAndFields()
    {
        var admin = await host.SignInAsync();
        // A Guid in the name keeps it unique, because other tests sharing the fixture may create
        // templates that also show up in the list.
        var name = $"Contract {Guid.NewGuid()}";
        // Fields are sent with order 2 and then 1, and the get below must return them sorted by
        // order, so Date comes before Number.
        var fields = new[] { new { name = "Number", fieldType = "text", order = 2 }, new { name = "Date", fieldType = "date", order = 1 } };
        await Json(admin.PostAsJsonAsync("/api/DocumentTemplate/create", new { name, fields }));
        var list = await Json(admin.GetAsync("/api/DocumentTemplate/list"));
        var id = list.GetProperty("responseModel").EnumerateArray().Single(t => t.GetProperty("name").GetString() == name).GetProperty("id").GetInt32();
        var template = (await Json(admin.GetAsync($"/api/DocumentTemplate/{id}"))).GetProperty("responseModel");
        Assert.Equal(["Date", "Number"], template.GetProperty("fields").EnumerateArray().Select(f => f.GetProperty("name").GetString()));
        // After that sort, index 0 is the Date field, and its id is reused in the update to keep
        // that field.
        var dateId = template.GetProperty("fields")[0].GetProperty("id").GetInt32();

        // The update keeps Date by its id under a new name, adds Party with order 3, and leaves
        // out Number; the fields read below then holds only "Signed on" and "Party", so a field
        // missing from the update is dropped.
        var update = new { id, name = "Renamed", fields = new object[] { new { id = dateId, name = "Signed on", fieldType = "date" }, new { name = "Party", fieldType = "text", order = 3 } } };
        await Json(admin.PutAsJsonAsync("/api/DocumentTemplate/update-cabinet", update));
        // This read is done by the regular user, not the admin.
        var changed = await Json((await User()).GetAsync($"/api/DocumentTemplate/{id}/fields"));
        Assert.Equal(["Signed on", "Party"], changed.GetProperty("responseModel").GetProperty("fields").EnumerateArray().Select(f => f.GetProperty("name").GetString()));
        Assert.Equal("Renamed", (await Json(admin.GetAsync($"/api/DocumentTemplate/{id}"))).GetProperty("responseModel").GetProperty("name").GetString());

        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync("/api/DocumentTemplate/99999")).StatusCode);
    }

    [Fact]
    public async Task LimitTemplate_ShowsAllowedAndDefault()
    {
        var seeded = Seed(All);
        var process = Guid.NewGuid();
        // The row ties the seeded template to a fresh process Guid and the user's group and marks
        // it as default; no other template has a row for that process.
        host.Db(db => db.Add(new ProcessDocumentTemplateRight { ProcessGuid = process, GroupGuid = TestHost.UserGroup, DocumentTemplateId = seeded.TemplateId, IsDefault = true }));

        var limits = await Json((await host.SignInAsync()).GetAsync($"/api/DocumentTemplate/limitTemplate?processId={process}&groupId={TestHost.UserGroup}"));
        var items = limits.GetProperty("responseModel").EnumerateArray().ToList();
        // Exactly one item may be flagged allowed, and it must be the seeded template with
        // isDefault set.
        var allowed = Assert.Single(items, t => t.GetProperty("isAllowed").GetBoolean());
        Assert.Equal(seeded.TemplateId, allowed.GetProperty("documentTemplateId").GetInt32());
        Assert.True(allowed.GetProperty("isDefault").GetBoolean());
        // More than one item means the endpoint also lists templates that are not allowed, flagged
        // false, and not only the allowed one.
        Assert.True(items.Count > 1);
    }

    [Fact]
    public async Task AddListAndGet_CarryFieldsAndContentAndWriteTracking()
    {
        var seeded = Seed(All);
        var client = await User();
        // The content is sent as a base64 string, and list and get return it in the same form.
        var body = new { workItemReferenceId = seeded.WorkItemId, documentTemplateId = seeded.TemplateId, documentName = "memo", content = "AQID", fieldValues = new[] { new { documentTemplateFieldId = seeded.FieldId, value = "42" } } };
        var added = (await Json(client.PostAsJsonAsync("/api/Document/add-document", body))).GetProperty("responseModel");

        var list = (await Json(client.GetAsync($"/api/Document/list?workItemReferenceId={seeded.WorkItemId}&includingDocumentContent=false"))).GetProperty("responseModel");
        // The list follows creation order, with the seeded "scan" first and the new "memo" second,
        // so list[1] is the added document.
        Assert.Equal(["scan", "memo"], list.EnumerateArray().Select(d => d.GetProperty("name").GetString()));
        // With includingDocumentContent=false the content property is still present but null.
        Assert.Equal(JsonValueKind.Null, list[1].GetProperty("content").ValueKind);
        Assert.Equal("42", list[1].GetProperty("fieldValues")[0].GetProperty("value").GetString());
        var withContent = await Json(client.GetAsync($"/api/Document/list?workItemReferenceId={seeded.WorkItemId}&includingDocumentContent=true"));
        Assert.Equal("AQID", withContent.GetProperty("responseModel")[1].GetProperty("content").GetString());
        var one = await Json(client.GetAsync($"/api/Document/{added.GetProperty("id").GetInt32()}"));
        Assert.Equal("AQID", one.GetProperty("content").GetString());
        // Adding a document writes a tracking record on its work item with action "DocumentAdded"
        // and the document name as details.
        Assert.True(host.Db(db => db.TrackingRecords.Any(t => t.WorkItemId == seeded.WorkItemId && t.Action == "DocumentAdded" && t.Details == "memo")));

        // Each `with` copy changes one id to a value no row has; add-document answers 400 for an
        // unknown work item or template, and the list endpoint answers 400 for an unknown work
        // item.
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/api/Document/add-document", body with { workItemReferenceId = 99999 })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PostAsJsonAsync("/api/Document/add-document", body with { documentTemplateId = 99999 })).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.GetAsync("/api/Document/list?workItemReferenceId=99999")).StatusCode);
    }

    [Fact]
    public async Task RenameContentAndFields_ShowInFollowingGet()
    {
        var seeded = Seed(All);
        var client = await User();
        // The anonymous member seeded.DocumentId is serialized as documentId, so rename, content
        // and field updates all address the seeded document.
        await Json(client.PatchAsJsonAsync("/api/Document/rename", new { seeded.DocumentId, name = "renamed" }));
        await Json(client.PutAsJsonAsync("/api/Document/update-doc-content", new { seeded.DocumentId, content = "BAU=" }));
        await Json(client.PutAsJsonAsync("/api/Document/update-doc-fields", new { seeded.DocumentId, fields = new[] { new { documentTemplateFieldId = seeded.FieldId, value = "11" } } }));

        var document = await Json(client.GetAsync($"/api/Document/{seeded.DocumentId}"));
        Assert.Equal("renamed", document.GetProperty("name").GetString());
        Assert.Equal("BAU=", document.GetProperty("content").GetString());
        Assert.Equal("11", document.GetProperty("fieldValues")[0].GetProperty("value").GetString());
    }

    [Fact]
    public async Task Delete_SoftHidesPermanentRemovesAndWritesTracking()
    {
        var seeded = Seed(All);
        var client = await User();
        // A delete with permanently=false hides the document from the list, but the row stays with
        // IsDeleted set.
        await Json(client.DeleteAsync($"/api/Document?documentId={seeded.DocumentId}&permanently=false"));
        var list = await Json(client.GetAsync($"/api/Document/list?workItemReferenceId={seeded.WorkItemId}"));
        Assert.Empty(list.GetProperty("responseModel").EnumerateArray());
        Assert.True(host.Db(db => db.Documents.Single(d => d.Id == seeded.DocumentId).IsDeleted));

        // A document that was already soft-deleted can still be deleted permanently, which removes
        // the row together with its field values and writes a "DocumentDeleted" tracking record.
        await Json(client.DeleteAsync($"/api/Document?documentId={seeded.DocumentId}&permanently=true"));
        Assert.False(host.Db(db => db.Documents.Any(d => d.Id == seeded.DocumentId) || db.DocumentFieldValues.Any(v => v.DocumentId == seeded.DocumentId)));
        Assert.True(host.Db(db => db.TrackingRecords.Any(t => t.WorkItemId == seeded.WorkItemId && t.Action == "DocumentDeleted")));

        // Repeating the permanent delete gives 404 because the row is gone; id 0 gives 400 rather
        // than 404.
        Assert.Equal(HttpStatusCode.NotFound, (await client.DeleteAsync($"/api/Document?documentId={seeded.DocumentId}&permanently=true")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.DeleteAsync("/api/Document?documentId=0&permanently=true")).StatusCode);
    }

    [Fact]
    public async Task Changes_NeedRightsAndRefuseLockByAnotherUser()
    {
        var client = await User();
        // View alone is not enough: rename and delete both answer 403.
        var viewOnly = Seed([ATRightAllowRight.View]);
        Assert.Equal(HttpStatusCode.Forbidden, (await client.PatchAsJsonAsync("/api/Document/rename", new { viewOnly.DocumentId, name = "x" })).StatusCode);
        Assert.Equal(HttpStatusCode.Forbidden, (await client.DeleteAsync($"/api/Document?documentId={viewOnly.DocumentId}&permanently=false")).StatusCode);

        // The item is locked by the admin's email while the caller is the regular user, so field
        // updates and permanent delete answer 409, while rename answers 400 instead.
        var locked = Seed(All, lockedBy: TestHost.AdminEmail);
        var fields = new { locked.DocumentId, fields = new[] { new { documentTemplateFieldId = locked.FieldId, value = "1" } } };
        Assert.Equal(HttpStatusCode.Conflict, (await client.PutAsJsonAsync("/api/Document/update-doc-fields", fields)).StatusCode);
        Assert.Equal(HttpStatusCode.Conflict, (await client.DeleteAsync($"/api/Document?documentId={locked.DocumentId}&permanently=true")).StatusCode);
        Assert.Equal(HttpStatusCode.BadRequest, (await client.PatchAsJsonAsync("/api/Document/rename", new { locked.DocumentId, name = "x" })).StatusCode);
    }

    [Fact]
    public async Task WorkItems_CloneCopiesDocumentsAndDeleteRemovesThem()
    {
        // The spread builds All plus Create.
        var seeded = Seed([.. All, ATRightAllowRight.Create]);
        var admin = await host.SignInAsync();

        // The clone copies the work item's document with its name and field value, and its content
        // is requested as well.
        var copyId = (await Json(admin.PostAsJsonAsync("/api/WorkItem/clone", new { workItemReferenceId = seeded.WorkItemId }))).GetProperty("id").GetInt32();
        var copied = await Json(admin.GetAsync($"/api/Document/list?workItemReferenceId={copyId}&includingDocumentContent=true"));
        var document = Assert.Single(copied.GetProperty("responseModel").EnumerateArray());
        Assert.Equal("scan", document.GetProperty("name").GetString());
        Assert.Equal("10", Assert.Single(document.GetProperty("fieldValues").EnumerateArray()).GetProperty("value").GetString());

        // Delete takes an array of ids and removes both items in one call, together with their
        // documents and the seeded document's field values.
        await Json(admin.PostAsJsonAsync("/api/WorkItem/delete", new[] { seeded.WorkItemId, copyId }));
        Assert.Equal(0, host.Db(db => db.Documents.Count(d => d.WorkItemId == seeded.WorkItemId || d.WorkItemId == copyId)));
        Assert.Equal(0, host.Db(db => db.DocumentFieldValues.Count(v => v.DocumentId == seeded.DocumentId)));
    }
}
