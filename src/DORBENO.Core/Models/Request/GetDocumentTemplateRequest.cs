namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for one document template.
/// </summary>
/// <param name="UserName">The user's email.</param>
/// <param name="TemplateId">The template's id.</param>
public record GetDocumentTemplateRequest(string UserName, int TemplateId) : BaseRequest(UserName);
