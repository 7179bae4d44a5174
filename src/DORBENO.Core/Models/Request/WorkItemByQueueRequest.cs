namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for the work items of a queue.
/// </summary>
public record WorkItemByQueueRequest(string UserName, int QueueId) : BaseRequest(UserName);
