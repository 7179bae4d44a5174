using DORBENO.Core.Enums;
using DORBENO.Core.Ldap;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.Services.Helpers;

/// <summary>
/// Answers which rights the directory groups of a user hold on processes and queues.
/// </summary>
public class RightsHelper(DorbenoDbContext context, ILdapService ldapService)
{
    /// <summary>
    /// Gets the GUIDs of the user's directory groups.
    /// </summary>
    /// <param name="userName">The user's email.</param>
    public async Task<List<Guid>> GetGroupGuidsAsync(string userName)
    {
        var groups = await ldapService.GetUserGroupsAsync(userName);
        return groups.Select(g => g.Guid).ToList();
    }

    /// <summary>
    /// Gets the distinct rights the user's groups hold on a process.
    /// </summary>
    public async Task<List<ATRightAllowRight>> GetProcessRightsAsync(string userName, int processId)
    {
        var groupGuids = await GetGroupGuidsAsync(userName);
        return await context.Rights
            .Where(r => r.ProcessId == processId && groupGuids.Contains(r.GroupGuid))
            .Select(r => r.AllowRight).Distinct().ToListAsync();
    }

    /// <summary>
    /// Gets the distinct rights the user's groups hold on a queue.
    /// </summary>
    public async Task<List<ATRightAllowRight>> GetQueueRightsAsync(string userName, int queueId)
    {
        var groupGuids = await GetGroupGuidsAsync(userName);
        return await context.Rights
            .Where(r => r.QueueId == queueId && groupGuids.Contains(r.GroupGuid))
            .Select(r => r.AllowRight).Distinct().ToListAsync();
    }

    /// <summary>
    /// Tells whether the user's groups hold <paramref name="right"/> on a process.
    /// </summary>
    public async Task<bool> HasProcessRightAsync(string userName, int processId, ATRightAllowRight right) =>
        (await GetProcessRightsAsync(userName, processId)).Contains(right);

    /// <summary>
    /// Tells whether the user's groups hold <paramref name="right"/> on a queue.
    /// </summary>
    public async Task<bool> HasQueueRightAsync(string userName, int queueId, ATRightAllowRight right) =>
        (await GetQueueRightsAsync(userName, queueId)).Contains(right);

    /// <summary>
    /// Gets the ids of the processes on which the user's groups hold <paramref name="right"/>.
    /// </summary>
    public async Task<List<int>> GetProcessIdsWithRightAsync(string userName, ATRightAllowRight right)
    {
        var groupGuids = await GetGroupGuidsAsync(userName);
        return await context.Rights
            .Where(r => r.ProcessId != null && r.AllowRight == right && groupGuids.Contains(r.GroupGuid))
            .Select(r => r.ProcessId!.Value).Distinct().ToListAsync();
    }

    /// <summary>
    /// Gets the ids of the queues on which the user's groups hold <paramref name="right"/>.
    /// </summary>
    public async Task<List<int>> GetQueueIdsWithRightAsync(string userName, ATRightAllowRight right)
    {
        var groupGuids = await GetGroupGuidsAsync(userName);
        return await context.Rights
            .Where(r => r.QueueId != null && r.AllowRight == right && groupGuids.Contains(r.GroupGuid))
            .Select(r => r.QueueId!.Value).Distinct().ToListAsync();
    }
}
