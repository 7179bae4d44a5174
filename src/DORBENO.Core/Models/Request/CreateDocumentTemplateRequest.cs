namespace DORBENO.Core.Models.Request;

/// <summary>
/// Creates a document template with its fields.
/// </summary>
public class CreateDocumentTemplateRequest
{
    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public List<DocumentTemplateFieldRequest> Fields { get; set; } = new();
}
