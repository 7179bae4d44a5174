namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for the buttons of a queue, optionally for one of its work items.
/// </summary>
public record ButtonRequest(string UserName, int QueueId, int? WorkItemReferenceId) : BaseRequest(UserName);
