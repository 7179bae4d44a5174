namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for the tracking records of a work item.
/// </summary>
public record TrackingRecordRequest(string UserName, int WorkItemId) : BaseRequest(UserName);
