using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Lists the actions recorded on work items.
/// </summary>
public interface ITrackingRecordService
{
    /// <summary>
    /// Lists a work item's tracking records, oldest first.
    /// </summary>
    Task<CodeResponse<List<TrackingRecordListItemDTO>>> ListTrackingRecords(TrackingRecordRequest request);
}
