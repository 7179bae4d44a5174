namespace DORBENO.Core.Models.Request;

/// <summary>
/// Lists the queues of a process that the user may view.
/// </summary>
/// <param name="UserName">The user's email.</param>
/// <param name="ProcessId">The process id.</param>
public record ListQueuesRequest(string UserName, int ProcessId) : BaseRequest(UserName);
