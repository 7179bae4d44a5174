namespace DORBENO.Core.DTO;

/// <summary>
/// A work item as listed in a queue.
/// </summary>
public class WorkItemListItemDTO
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public int ProcessId { get; set; }

    public int QueueId { get; set; }

    public string CreatedBy { get; set; } = string.Empty;

    public DateTime CreatedAt { get; set; }

    public string? LockedBy { get; set; }

    public DateTime? LockedAt { get; set; }
}
