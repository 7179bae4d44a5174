namespace DORBENO.Core.DTO;

/// <summary>
/// A manual connection out of a queue, offered to the user as a button.
/// </summary>
public class ButtonListItemDTO
{
    public int ConnectionId { get; set; }

    public string Name { get; set; } = string.Empty;

    public int TargetQueueId { get; set; }

    public string TargetQueueName { get; set; } = string.Empty;
}
