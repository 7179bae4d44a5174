/*
 * Keeps the servers in the database, using the host name as the key for lookup, update and delete.
 * Creation rejects a blank host name with BadRequest and an existing one with Conflict, then
 * stamps both timestamps. Updates copy the request onto the tracked server and refresh UpdatedAt.
 * Deletion runs as one database statement and returns false when no server had that host name.
 */
using System.Net;
using DORBENO.Core.DTO.IAdmin.Servers;
using DORBENO.Core.Entities;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services.Admin;

/// <summary>
/// Stores the servers on which the scheduler service runs tasks, keyed by host name.
/// </summary>
public class ServersService(DorbenoDbContext context, ILogger<ServersService> logger) : IServersService
{
    /// <inheritdoc />
    public async Task<Response<List<ServerDetailsDTO>>> GetServersAsync() =>
        Response<List<ServerDetailsDTO>>.Ok(
            await context.Servers.OrderBy(s => s.HostName).ProjectToType<ServerDetailsDTO>().ToListAsync());

    /// <inheritdoc />
    public async Task<Response<ServerDetailsDTO>> GetServerDetailsAsync(string hostName)
    {
        // FindAsync searches by primary key, which here is the host name.
        var server = await context.Servers.FindAsync(hostName);
        return server == null ? NotFound(hostName) : Response<ServerDetailsDTO>.Ok(server.Adapt<ServerDetailsDTO>());
    }

    /// <inheritdoc />
    public async Task<Response<ServerDetailsDTO>> CreateServerAsync(CreateServerRequestDTO request)
    {
        // Null, empty and whitespace-only host names, such as "  ", are all rejected before the
        // database is touched.
        if (string.IsNullOrWhiteSpace(request.HostName))
            return Response<ServerDetailsDTO>.Fail(HttpStatusCode.BadRequest, "Invalid host name.");
        // The host name identifies the server, so a duplicate is answered with 409 Conflict before
        // any insert is tried.
        if (await context.Servers.AnyAsync(s => s.HostName == request.HostName))
            return Response<ServerDetailsDTO>.Fail(HttpStatusCode.Conflict, $"Server {request.HostName} already exists.");

        var server = request.Adapt<Server>();
        // Both timestamps get one value, so a server that was never updated shows CreatedAt equal
        // to UpdatedAt.
        server.CreatedAt = server.UpdatedAt = DateTime.UtcNow;
        context.Servers.Add(server);
        await context.SaveChangesAsync();
        logger.LogInformation("Server {HostName} created", server.HostName);
        return Response<ServerDetailsDTO>.Ok(server.Adapt<ServerDetailsDTO>());
    }

    /// <inheritdoc />
    public async Task<Response<ServerDetailsDTO>> UpdateServerAsync(string hostName, UpdateServerRequestDTO request)
    {
        var server = await context.Servers.FindAsync(hostName);
        if (server == null)
            return NotFound(hostName);

        request.Adapt(server);
        // Set after copying the request, so the stored UpdatedAt is always the time of this
        // update.
        server.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
        return Response<ServerDetailsDTO>.Ok(server.Adapt<ServerDetailsDTO>());
    }

    /// <inheritdoc />
    public async Task<bool> DeleteServerAsync(string hostName)
    {
        // ExecuteDeleteAsync deletes without loading the server; the affected row count tells
        // whether the host name existed.
        var deleted = await context.Servers.Where(s => s.HostName == hostName).ExecuteDeleteAsync() > 0;
        if (deleted)
            logger.LogInformation("Server {HostName} deleted", hostName);
        return deleted;
    }

    private static Response<ServerDetailsDTO> NotFound(string hostName) =>
        Response<ServerDetailsDTO>.Fail(HttpStatusCode.NotFound, $"Server {hostName} not found.");
}
