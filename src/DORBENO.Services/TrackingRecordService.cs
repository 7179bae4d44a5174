using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Mapster;
using Microsoft.EntityFrameworkCore;

namespace DORBENO.Services;

/// <summary>
/// Lists the actions recorded on work items.
/// </summary>
public class TrackingRecordService(DorbenoDbContext context) : ITrackingRecordService
{
    /// <inheritdoc />
    public async Task<CodeResponse<List<TrackingRecordListItemDTO>>> ListTrackingRecords(TrackingRecordRequest request) =>
        CodeResponse<List<TrackingRecordListItemDTO>>.Ok(await context.TrackingRecords
            .Where(r => r.WorkItemId == request.WorkItemId).OrderBy(r => r.CreatedAt).ThenBy(r => r.Id)
            .ProjectToType<TrackingRecordListItemDTO>().ToListAsync());
}
