namespace DORBENO.Core.Models.Request;

/// <summary>
/// Updates a document template: listed fields with an Id are changed, those without are added,
/// and the template's fields missing from the list are removed.
/// </summary>
public class UpdateDocumentTemplateRequest : CreateDocumentTemplateRequest
{
    public int Id { get; set; }
}
