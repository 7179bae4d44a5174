/*
 * Lists the queues of one process that the user's groups may view, ordered by their Order value. A
 * missing process is reported as NotFound in the response rather than thrown.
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
/// Lists the queues of processes.
/// </summary>
public class QueueService(DorbenoDbContext context, RightsHelper rightsHelper) : IQueueService
{
    /// <inheritdoc />
    public async Task<CodeResponse<ListQueuesResponseDTO>> ListQueues(ListQueuesRequest request)
    {
        var process = await context.Processes.FindAsync(request.ProcessId);
        if (process == null)
        {
            return CodeResponse<ListQueuesResponseDTO>.Fail(ResponseCode.NotFound, $"Process {request.ProcessId} not found.");
        }

        var ids = await rightsHelper.GetQueueIdsWithRightAsync(request.UserName, ATRightAllowRight.View);
        // Queues of the process without a View right for the user are left out, so the list can be
        // empty while the process is still returned.
        var queues = await context.Queues.Where(q => q.ProcessId == process.Id && ids.Contains(q.Id)).OrderBy(q => q.Order)
            .Select(q => new QueueListItemDTO(q.Id, q.Name, q.Order)).ToListAsync();
        return CodeResponse<ListQueuesResponseDTO>.Ok(new(process.Id, process.Name, queues));
    }
}
