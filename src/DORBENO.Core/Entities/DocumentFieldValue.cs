namespace DORBENO.Core.Entities;

/// <summary>
/// The value of one template field in a document.
/// </summary>
public class DocumentFieldValue
{
    public int Id { get; set; }

    public int DocumentId { get; set; }

    public int DocumentTemplateFieldId { get; set; }

    public string? Value { get; set; }
}
