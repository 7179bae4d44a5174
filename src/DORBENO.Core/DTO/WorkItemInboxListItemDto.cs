namespace DORBENO.Core.DTO;

/// <summary>
/// A work item in the user's inbox, with the names of its process and queue.
/// </summary>
public class WorkItemInboxListItemDto : WorkItemListItemDTO
{
    public string ProcessName { get; set; } = string.Empty;

    public string QueueName { get; set; } = string.Empty;
}
