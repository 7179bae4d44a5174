namespace DORBENO.Core.Models.Request;

/// <summary>
/// Adds a document made from a template to a work item.
/// </summary>
public class AddDocumentRequest
{
    public int WorkItemReferenceId { get; set; }

    public int DocumentTemplateId { get; set; }

    public string? DocumentName { get; set; }

    public byte[] Content { get; set; } = Array.Empty<byte>();

    public List<DocumentFieldValueRequest> FieldValues { get; set; } = new();
}
