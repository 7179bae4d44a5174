using DORBENO.Core.Entities;

namespace DORBENO.Services.Helpers;

/// <summary>
/// Writes tracking records of the actions taken on work items.
/// </summary>
public static class TrackingRecordExtensions
{
    /// <summary>
    /// Adds a tracking record to the context; it is stored with the next SaveChanges.
    /// </summary>
    public static void AddTrackingRecord(this DorbenoDbContext context, int workItemId, string userName, string action, string? details = null) =>
        context.TrackingRecords.Add(new TrackingRecord
        {
            WorkItemId = workItemId, UserName = userName, Action = action, Details = details, CreatedAt = DateTime.UtcNow
        });
}
