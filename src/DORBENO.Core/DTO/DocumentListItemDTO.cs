namespace DORBENO.Core.DTO;

/// <summary>
/// A document of a work item with its field values; Content only when asked for.
/// </summary>
public class DocumentListItemDTO
{
    public int Id { get; set; }

    public int WorkItemId { get; set; }

    public int DocumentTemplateId { get; set; }

    public string Name { get; set; } = string.Empty;

    public byte[]? Content { get; set; }

    public string CreatedBy { get; set; } = string.Empty;

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }

    public List<DocumentFieldValueDTO> FieldValues { get; set; } = new();
}
