namespace DORBENO.Core.DTO;

/// <summary>
/// The value of one template field in a document.
/// </summary>
public class DocumentFieldValueDTO
{
    public int DocumentTemplateFieldId { get; set; }

    public string? Value { get; set; }
}
