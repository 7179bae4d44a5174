namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for a directory group's rights on a process.
/// </summary>
/// <param name="UserName">The caller's email.</param>
/// <param name="ProcessId">The process id.</param>
/// <param name="GroupGuid">The directory group GUID.</param>
public record ProcessRightsRequest(string UserName, int ProcessId, Guid GroupGuid) : BaseRequest(UserName);
