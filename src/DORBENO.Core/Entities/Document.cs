namespace DORBENO.Core.Entities;

/// <summary>
/// A document of a work item, made from a document template.
/// </summary>
public class Document
{
    public int Id { get; set; }

    public int WorkItemId { get; set; }

    public int DocumentTemplateId { get; set; }

    public string Name { get; set; } = string.Empty;

    public byte[] Content { get; set; } = Array.Empty<byte>();

    public bool IsDeleted { get; set; }

    public string CreatedBy { get; set; } = string.Empty;

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }

    public List<DocumentFieldValue> FieldValues { get; set; } = new();
}
