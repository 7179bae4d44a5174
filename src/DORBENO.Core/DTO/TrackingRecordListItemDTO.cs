namespace DORBENO.Core.DTO;

/// <summary>
/// An action taken on a work item.
/// </summary>
public class TrackingRecordListItemDTO
{
    public int Id { get; set; }

    public int WorkItemId { get; set; }

    public string UserName { get; set; } = string.Empty;

    public string Action { get; set; } = string.Empty;

    public string? Details { get; set; }

    public DateTime CreatedAt { get; set; }
}
