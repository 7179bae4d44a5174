namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for one document with its content.
/// </summary>
/// <param name="DocumentId">The document's id.</param>
/// <param name="UserName">The user's email.</param>
public record DocumentRequest(int DocumentId, string UserName) : BaseRequest(UserName);
