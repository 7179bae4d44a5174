/*
 * Lists, as buttons, the manual connections leading out of a queue, for a user who holds the
 * Forward right on that queue and, optionally, for a work item in it.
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
/// Lists the manual connections out of a queue as buttons.
/// </summary>
public class ButtonService(DorbenoDbContext context, RightsHelper rightsHelper) : IButtonService
{
    /// <inheritdoc />
    public async Task<CodeResponse<List<ButtonListItemDTO>>> ListButtons(ButtonRequest request)
    {
        // Without the Forward right on the queue, the request is refused with Unauthorized.
        if (!await rightsHelper.HasQueueRightAsync(request.UserName, request.QueueId, ATRightAllowRight.Forward))
            return CodeResponse<List<ButtonListItemDTO>>.Fail(ResponseCode.Unauthorized, $"No Forward right on queue {request.QueueId}.");
        // The work item id is optional; when given, the item must exist in the requested queue,
        // otherwise the answer is NotFound.
        if (request.WorkItemReferenceId is { } id && !await context.WorkItems.AnyAsync(w => w.Id == id && w.QueueId == request.QueueId))
            return CodeResponse<List<ButtonListItemDTO>>.Fail(ResponseCode.NotFound, $"Work item {id} not found in queue {request.QueueId}.");

        // The join with the target queue supplies its name. Only Manual connections from this
        // queue are listed, in Id order, and the inner join drops a connection that has no
        // matching target queue row.
        return CodeResponse<List<ButtonListItemDTO>>.Ok(await (
            from c in context.Connections
            join q in context.Queues on c.TargetQueueId equals q.Id
            where c.SourceQueueId == request.QueueId && c.ConnectionType == ATConnectionType.Manual
            orderby c.Id
            select new ButtonListItemDTO { ConnectionId = c.Id, Name = c.Name, TargetQueueId = q.Id, TargetQueueName = q.Name }
        ).ToListAsync());
    }
}
