namespace DORBENO.Core.DTO;

/// <summary>
/// A process and the queues of it that the user may view.
/// </summary>
public record ListQueuesResponseDTO(int ProcessId, string ProcessName, List<QueueListItemDTO> Queues);
