namespace DORBENO.Api.Dto.RequestModel;

/// <summary>
/// Asks for a test notification about a work item.
/// </summary>
/// <param name="RecipientUserName">The recipient's email.</param>
/// <param name="WorkItemReferenceId">The work item it is about.</param>
public record TestNotificationRequest(string RecipientUserName, int WorkItemReferenceId);
