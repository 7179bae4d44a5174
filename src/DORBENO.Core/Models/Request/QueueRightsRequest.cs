namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for a directory group's rights on a queue.
/// </summary>
/// <param name="UserName">The caller's email.</param>
/// <param name="QueueId">The queue id.</param>
/// <param name="GroupGuid">The directory group GUID.</param>
public record QueueRightsRequest(string UserName, int QueueId, Guid GroupGuid) : BaseRequest(UserName);
