namespace DORBENO.Core.Models.Request;

/// <summary>
/// The value of one template field of a document.
/// </summary>
public class DocumentFieldValueRequest
{
    public int DocumentTemplateFieldId { get; set; }

    public string? Value { get; set; }
}
