/*
 * Lists the connections of one type whose source queue belongs to a process the user may view,
 * with source and target queue names.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.Services.Helpers;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.Services;

/// <summary>
/// Lists the connections between queues.
/// </summary>
public class ConnectionService(DorbenoDbContext context, RightsHelper rightsHelper) : IConnectionService
{
    /// <inheritdoc />
    public async Task<Response<List<ConnectionListItemDTO>>> ListConnections(ListConnectionRequest request)
    {
        // Ids of the processes where the user holds the View right; an empty set yields an empty
        // list.
        var processIds = await rightsHelper.GetProcessIdsWithRightAsync(request.UserName, ATRightAllowRight.View);
        // Visibility depends only on the source queue's process; the target queue just supplies
        // its id and name. No order is set on the result.
        var connections = await (
            from c in context.Connections
            join s in context.Queues on c.SourceQueueId equals s.Id
            join t in context.Queues on c.TargetQueueId equals t.Id
            where c.ConnectionType == request.ConnectionType && processIds.Contains(s.ProcessId)
            select new ConnectionListItemDTO(c.Id, c.Name, c.ConnectionType, s.Id, s.Name, t.Id, t.Name)).ToListAsync();
        return Response<List<ConnectionListItemDTO>>.Ok(connections);
    }
}
