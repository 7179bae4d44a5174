namespace DORBENO.Core.Models.Request;

/// <summary>
/// Replaces a directory group's rights on a process or queue.
/// </summary>
/// <param name="UserName">The caller's email.</param>
/// <param name="Request">The group, the process or queue, and its new rights.</param>
public record UpdateRightsRequest(string UserName, RightRequest Request) : BaseRequest(UserName);
