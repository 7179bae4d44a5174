namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for the documents of a work item.
/// </summary>
/// <param name="UserName">The user's email.</param>
/// <param name="WorkItemReferenceId">The work item's id.</param>
/// <param name="IncludingDocumentContent">Whether the documents' content is returned too.</param>
public record DocumentsRequest(string UserName, int WorkItemReferenceId, bool IncludingDocumentContent) : BaseRequest(UserName);
