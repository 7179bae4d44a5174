/*
 * Tests the notification endpoints. An admin client creates notifications addressed to
 * TestHost.UserEmail, and the regular user's client reads, counts, marks and deletes them.
 * CreateAsync posts a notification about a WorkItem resource whose message holds three
 * placeholders, and returns the id found at data.notificationId. Because all tests in the class
 * share one fixture, they compare against counts taken before their own changes or look for their
 * own ids, rather than expecting exact totals.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;

namespace DORBENO.Api.Tests;

public class NotificationTests(TestHost host) : IClassFixture<TestHost>
{
    /// <summary>
    /// Admin signs in with the default login, and User with the regular user's credentials.
    /// </summary>
    private async Task<(HttpClient Admin, HttpClient User)> SignInBothAsync() =>
        (await host.SignInAsync(), await host.SignInAsync(TestHost.User, TestHost.UserPassword));

    /// <summary>Creates a notification about a work item for the stand-in user and returns its id.</summary>
    private static async Task<int> CreateAsync(HttpClient client, string title, int workItemId = 1, object? values = null)
    {
        // values supplies the placeholder texts; the message also names {other}, which no test
        // fills, to show that an unmatched placeholder is left as written.
        var response = await client.PostAsJsonAsync("/api/Notification/create", new
        {
            recipientUserName = TestHost.UserEmail, notificationType = 1, priority = 2, title, message = "Hello {name}, see {item} {other}.",
            resourceType = "WorkItem", resourceId = workItemId, createdBy = TestHost.AdminEmail, values
        });
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return (await response.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data").GetProperty("notificationId").GetInt32();
    }

    private static async Task<int[]> IdsAsync(HttpClient client, string url) =>
        (await client.GetFromJsonAsync<JsonElement>(url)).EnumerateArray().Select(n => n.GetProperty("id").GetInt32()).ToArray();

    private static async Task<int> UnreadAsync(HttpClient client) => await client.GetFromJsonAsync<int>("/api/Notification/unreadCount");

    [Fact]
    public async Task Create_ForAnotherUser_FillsPlaceholdersAndOnlyTheRecipientSeesIt()
    {
        var (admin, user) = await SignInBothAsync();

        // name fills both title and message, and the number given for item comes out as "42".
        var id = await CreateAsync(admin, "Task for {name}", values: new { name = "Ann", item = 42 });

        var item = await user.GetFromJsonAsync<JsonElement>($"/api/Notification/{id}");
        Assert.Equal("Task for Ann", item.GetProperty("title").GetString());
        Assert.Equal("Hello Ann, see 42 {other}.", item.GetProperty("message").GetString());
        // Only the recipient can see the notification: for its creator the get answers 404 and the
        // list leaves it out.
        Assert.Equal(HttpStatusCode.NotFound, (await admin.GetAsync($"/api/Notification/{id}")).StatusCode);
        Assert.DoesNotContain(id, await IdsAsync(admin, "/api/Notification"));
    }

    [Fact]
    public async Task List_IsNewestFirst_AndUnreadCountCountsTheNewOnes()
    {
        var (admin, user) = await SignInBothAsync();
        var before = await UnreadAsync(user);

        var older = await CreateAsync(admin, "Older");
        var newer = await CreateAsync(admin, "Newer");

        var ids = await IdsAsync(user, "/api/Notification");
        // Only the order of the two new ids is checked, with newer before older and both present,
        // because the list also holds notifications from other tests.
        Assert.True(Array.IndexOf(ids, newer) < Array.IndexOf(ids, older) && Array.IndexOf(ids, newer) >= 0);
        // Both new notifications start unread, so the count rises by exactly two from the value
        // read before.
        Assert.Equal(before + 2, await UnreadAsync(user));
    }

    [Fact]
    public async Task WorkItemList_HoldsTheCallersNotificationsAboutThatWorkItem()
    {
        var (admin, user) = await SignInBothAsync();
        var about = await CreateAsync(admin, "About 501", 501);
        await CreateAsync(admin, "About 502", 502);

        // No work item rows are created for 501 or 502; the list for 501 holds only the user's one
        // notification about it, and nothing for the admin.
        Assert.Equal(new[] { about }, await IdsAsync(user, "/api/Notification/workitem/501"));
        Assert.Empty(await IdsAsync(admin, "/api/Notification/workitem/501"));
    }

    [Fact]
    public async Task ReadAndDelete_DropTheUnreadCountAndRemoveIt()
    {
        var (admin, user) = await SignInBothAsync();
        var id = await CreateAsync(admin, "Read me");
        var unread = await UnreadAsync(user);

        Assert.Equal(HttpStatusCode.OK, (await user.PutAsync($"/api/Notification/{id}/read", null)).StatusCode);
        // Marking as read lowers the unread count by one and sets isRead on the notification.
        Assert.Equal(unread - 1, await UnreadAsync(user));
        Assert.True((await user.GetFromJsonAsync<JsonElement>($"/api/Notification/{id}")).GetProperty("isRead").GetBoolean());

        Assert.Equal(HttpStatusCode.OK, (await user.DeleteAsync($"/api/Notification/{id}")).StatusCode);
        Assert.Equal(HttpStatusCode.NotFound, (await user.GetAsync($"/api/Notification/{id}")).StatusCode);
    }

    [Theory]
    [InlineData("GET", "")]
    [InlineData("PUT", "/read")]
    [InlineData("DELETE", "")]
    public async Task AnotherUsersOrUnknownNotification_IsNotFound(string method, string suffix)
    {
        var (admin, user) = await SignInBothAsync();
        var id = await CreateAsync(admin, "Private");

        // Another user's notification and an id that does not exist both answer 404, so the two
        // cases cannot be told apart by status.
        foreach (var target in new[] { id, 999999 })
        {
            var response = await admin.SendAsync(new HttpRequestMessage(new HttpMethod(method), $"/api/Notification/{target}{suffix}"));
            Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
        // The admin's PUT to /read above must not have marked the user's notification as read.
        var item = await user.GetFromJsonAsync<JsonElement>($"/api/Notification/{id}");
        Assert.False(item.GetProperty("isRead").GetBoolean());
    }

    [Fact]
    public async Task TestEndpoints_CreateATestNotificationAndAnswerWithTheCaller()
    {
        var (admin, user) = await SignInBothAsync();

        // The test endpoint takes a recipient and a work item id and answers like create, with
        // data.notificationId.
        var created = await admin.PostAsJsonAsync("/api/Notification/test", new { recipientUserName = TestHost.UserEmail, workItemReferenceId = 777 });
        var id = (await created.Content.ReadFromJsonAsync<JsonElement>()).GetProperty("data").GetProperty("notificationId").GetInt32();

        Assert.Equal(new[] { id }, await IdsAsync(user, "/api/Notification/workitem/777"));
        var connection = await admin.GetFromJsonAsync<JsonElement>("/api/Notification/test-connection");
        // test-connection reports the caller's email as user.
        Assert.Equal(TestHost.AdminEmail, connection.GetProperty("user").GetString());
    }

    [Fact]
    public async Task DeletingWorkItems_RemovesTheirNotifications()
    {
        var (admin, user) = await SignInBothAsync();
        // The work item is added without a process or queue, and its Id serves as both the
        // notification's resource id and the id to delete.
        var workItem = host.Db(db => db.WorkItems.Add(new() { Name = "WI", CreatedBy = TestHost.AdminEmail }).Entity);
        var id = await CreateAsync(admin, "About to go", workItem.Id);

        Assert.Equal(HttpStatusCode.OK, (await admin.PostAsJsonAsync("/api/WorkItem/delete", new[] { workItem.Id })).StatusCode);

        // Deleting the work item also removes the notifications whose resource it is, so the
        // user's read answers 404.
        Assert.Equal(HttpStatusCode.NotFound, (await user.GetAsync($"/api/Notification/{id}")).StatusCode);
    }
}
