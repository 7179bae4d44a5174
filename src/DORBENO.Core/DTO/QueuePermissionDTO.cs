using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

/// <summary>
/// The rights a directory group holds on a queue.
/// </summary>
public record QueuePermissionDTO(int QueueId, Guid GroupGuid, List<ATRightAllowRight> Rights);
