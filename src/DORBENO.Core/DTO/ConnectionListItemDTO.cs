using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

/// <summary>
/// A connection between two queues, with the queues' names.
/// </summary>
public record ConnectionListItemDTO(int Id, string Name, ATConnectionType ConnectionType,
    int SourceQueueId, string SourceQueueName, int TargetQueueId, string TargetQueueName);
