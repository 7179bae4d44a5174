/*
 * Reads and replaces the rights that one directory group holds on exactly one target. A process
 * right is a row with ProcessId set and QueueId null, and a queue right is the reverse. Every
 * query matches both columns, so process rows and queue rows never mix. The read methods return
 * NotFound when the target does not exist, while UpdateRights does not check that the target
 * exists.
 */
using System.Net;
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Reads and sets the rights of directory groups on processes and queues (administration).
/// </summary>
public class RightsService(DorbenoDbContext context, ILogger<RightsService> logger) : IRightsService
{
    /// <inheritdoc />
    public async Task<Response<ProcessPermissionsDTO>> ListProcessRights(ProcessRightsRequest request) =>
        await context.Processes.AnyAsync(p => p.Id == request.ProcessId)
            ? Response<ProcessPermissionsDTO>.Ok(new(request.ProcessId, request.GroupGuid,
                await GroupRightsAsync(request.GroupGuid, request.ProcessId, null)))
            : Response<ProcessPermissionsDTO>.Fail(HttpStatusCode.NotFound, $"Process {request.ProcessId} not found.");

    /// <inheritdoc />
    public async Task<Response<QueuePermissionDTO>> ListQueuesRights(QueueRightsRequest request) =>
        await context.Queues.AnyAsync(q => q.Id == request.QueueId)
            ? Response<QueuePermissionDTO>.Ok(new(request.QueueId, request.GroupGuid,
                await GroupRightsAsync(request.GroupGuid, null, request.QueueId)))
            : Response<QueuePermissionDTO>.Fail(HttpStatusCode.NotFound, $"Queue {request.QueueId} not found.");

    /// <inheritdoc />
    public async Task UpdateRights(UpdateRightsRequest request)
    {
        var (group, processId, queueId) = (request.Request.GroupGuid, request.Request.ProcessId, request.Request.QueueId);
        // Both ids set, or both null, are rejected. For example, ProcessId 4 with QueueId 7
        // throws, and so does a request with neither.
        if (processId.HasValue == queueId.HasValue)
        {
            throw new ArgumentException("Give either a process id or a queue id.");
        }

        // EF Core compares a nullable column with a null parameter as IS NULL, so a process update
        // removes only rows whose QueueId is null.
        context.Rights.RemoveRange(await context.Rights
            .Where(r => r.GroupGuid == group && r.ProcessId == processId && r.QueueId == queueId).ToListAsync());
        // The new set replaces the old one completely: duplicates collapse to one row, and an
        // empty list leaves the group with no rights on the target.
        context.Rights.AddRange(request.Request.Rights.Distinct()
            .Select(right => new Right { GroupGuid = group, ProcessId = processId, QueueId = queueId, AllowRight = right }));
        await context.SaveChangesAsync();
        logger.LogInformation("User {UserName} set the rights of group {GroupGuid} on process {ProcessId} / queue {QueueId}",
            request.UserName, group, processId, queueId);
    }

    /// <summary>
    /// Sorting follows the enum's underlying values, so the same rights always come back in the
    /// same order.
    /// </summary>
    private Task<List<ATRightAllowRight>> GroupRightsAsync(Guid group, int? processId, int? queueId) =>
        context.Rights.Where(r => r.GroupGuid == group && r.ProcessId == processId && r.QueueId == queueId)
            .Select(r => r.AllowRight).Distinct().OrderBy(r => r).ToListAsync();
}
