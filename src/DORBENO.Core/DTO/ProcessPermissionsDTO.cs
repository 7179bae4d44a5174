using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

/// <summary>
/// The rights a directory group holds on a process.
/// </summary>
public record ProcessPermissionsDTO(int ProcessId, Guid GroupGuid, List<ATRightAllowRight> Rights);
