using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text.Json;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Services;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

namespace DORBENO.Api.Tests;

/// <summary>
/// Starts the real program on a temporary SQLite file with the stand-in directory, signs users in
/// and inserts the workflow rows that no API creates.
/// </summary>
public sealed class TestHost : IDisposable
{
    public const string Admin = "admin", AdminPassword = "Admin#2026", AdminEmail = "admin@dorbeno.local";
    public const string User = "user", UserPassword = "User#2026", UserEmail = "user@dorbeno.local";

    /// <summary>Group GUIDs of stubs/directory.json.</summary>
    public static readonly Guid AdminGroup = Guid.Parse("6f1c2a8e-0d5b-4c3e-9a71-2b8f4e6d1a01");
    public static readonly Guid UserGroup = Guid.Parse("9b3d7e21-4f6a-4b8c-8e12-5c7a9d3f2b02");

    private readonly string _dbPath = Path.Combine(Path.GetTempPath(), $"dorbeno-test-{Guid.NewGuid():N}.db");
    private readonly WebApplicationFactory<Program> _factory;

    public TestHost()
    {
        _factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
            builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={_dbPath}"));
    }

    public HttpClient CreateClient() => _factory.CreateClient();

    /// <summary>Signs in through the login endpoint and returns its JSON answer.</summary>
    public async Task<JsonElement> LoginAsync(string userName = Admin, string password = AdminPassword)
    {
        var response = await CreateClient().PostAsJsonAsync("/api/Authentication/login", new { userName, password });
        response.EnsureSuccessStatusCode();
        return await response.Content.ReadFromJsonAsync<JsonElement>();
    }

    /// <summary>A client that sends the access token of a signed-in user.</summary>
    public async Task<HttpClient> SignInAsync(string userName = Admin, string password = AdminPassword)
    {
        var login = await LoginAsync(userName, password);
        var client = CreateClient();
        client.DefaultRequestHeaders.Authorization =
            new AuthenticationHeaderValue("Bearer", login.GetProperty("accessToken").GetString());
        return client;
    }

    /// <summary>Runs <paramref name="action"/> on a fresh database context and saves its changes.</summary>
    public T Db<T>(Func<DorbenoDbContext, T> action)
    {
        using var scope = _factory.Services.CreateScope();
        var context = scope.ServiceProvider.GetRequiredService<DorbenoDbContext>();
        var result = action(context);
        context.SaveChanges();
        return result;
    }

    /// <summary>
    /// Inserts a process with two queues joined by a manual connection, and gives
    /// <paramref name="group"/> the <paramref name="rights"/> on the process and on both queues.
    /// </summary>
    public SeededWorkflow SeedWorkflow(Guid group, params ATRightAllowRight[] rights) => Db(db =>
    {
        var process = new Process { ProcessGuid = Guid.NewGuid(), Name = "Invoices", Version = 1 };
        db.Processes.Add(process);
        db.SaveChanges();
        var first = new Queue { ProcessId = process.Id, Name = "Inbox", Order = 1 };
        var second = new Queue { ProcessId = process.Id, Name = "Approval", Order = 2 };
        db.Queues.AddRange(first, second);
        db.SaveChanges();
        var connection = new Connection
        {
            Name = "Send to approval", SourceQueueId = first.Id, TargetQueueId = second.Id, ConnectionType = ATConnectionType.Manual
        };
        db.Connections.Add(connection);
        foreach (var right in rights)
        {
            db.Rights.Add(new Right { GroupGuid = group, ProcessId = process.Id, AllowRight = right });
            db.Rights.Add(new Right { GroupGuid = group, QueueId = first.Id, AllowRight = right });
            db.Rights.Add(new Right { GroupGuid = group, QueueId = second.Id, AllowRight = right });
        }
        db.SaveChanges();
        return new SeededWorkflow(process.Id, process.ProcessGuid, first.Id, second.Id, connection.Id);
    });

    public void Dispose()
    {
        _factory.Dispose();
        SqliteConnection.ClearAllPools();
        File.Delete(_dbPath);
    }
}

/// <summary>The ids of the rows that <see cref="TestHost.SeedWorkflow"/> inserted.</summary>
public record SeededWorkflow(int ProcessId, Guid ProcessGuid, int FirstQueueId, int SecondQueueId, int ConnectionId);
