namespace DORBENO.Core.Entities;

/// <summary>
/// A work item moving through the queues of a process.
/// </summary>
public class WorkItem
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
