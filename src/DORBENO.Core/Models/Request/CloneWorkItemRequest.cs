namespace DORBENO.Core.Models.Request;

/// <summary>
/// Copies a work item into its queue.
/// </summary>
public class CloneWorkItemRequest
{
    public int WorkItemReferenceId { get; set; }
}
