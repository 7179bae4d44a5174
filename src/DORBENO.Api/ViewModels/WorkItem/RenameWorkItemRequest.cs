namespace DORBENO.Api.ViewModels.WorkItem;

/// <summary>
/// Gives a work item a new name.
/// </summary>
public class RenameWorkItemRequest
{
    public string NewName { get; set; } = string.Empty;

    public int WorkItemReferenceId { get; set; }
}
