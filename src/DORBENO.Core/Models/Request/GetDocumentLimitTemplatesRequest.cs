namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks which templates a directory group may use in a process.
/// </summary>
/// <param name="UserName">The user's email.</param>
/// <param name="ProcessId">The process GUID.</param>
/// <param name="GroupId">The directory group GUID.</param>
public record GetDocumentLimitTemplatesRequest(string UserName, Guid ProcessId, Guid GroupId) : BaseRequest(UserName);
