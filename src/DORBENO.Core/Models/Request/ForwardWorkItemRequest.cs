namespace DORBENO.Core.Models.Request;

/// <summary>
/// Moves a work item along a connection out of its queue.
/// </summary>
public class ForwardWorkItemRequest
{
    public int WorkItemReferenceId { get; set; }

    public int ConnectionId { get; set; }
}
