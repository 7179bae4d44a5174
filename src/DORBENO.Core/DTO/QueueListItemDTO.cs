namespace DORBENO.Core.DTO;

/// <summary>
/// One queue of a process.
/// </summary>
public record QueueListItemDTO(int Id, string Name, int Order);
