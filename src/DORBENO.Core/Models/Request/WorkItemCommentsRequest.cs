namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for the signed-in user's entries about one work item.
/// </summary>
/// <param name="UserName">The user's email, taken from the access token.</param>
/// <param name="WorkItemReferenceId">The work item's reference id.</param>
public record WorkItemCommentsRequest(string UserName, int WorkItemReferenceId) : BaseRequest(UserName);
