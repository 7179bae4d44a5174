namespace DORBENO.Core.Models.Request.Process;

/// <summary>
/// Asks about one process on behalf of a user (their permissions, their allowed templates).
/// </summary>
/// <param name="UserName">The user's email.</param>
/// <param name="ProcessId">The process id.</param>
public record ProcessUserRequest(string UserName, int ProcessId) : BaseRequest(UserName);
