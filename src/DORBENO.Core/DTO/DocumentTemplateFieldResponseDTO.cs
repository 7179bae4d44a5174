namespace DORBENO.Core.DTO;

/// <summary>
/// A field of a document template.
/// </summary>
public class DocumentTemplateFieldResponseDTO
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string FieldType { get; set; } = string.Empty;

    public bool IsRequired { get; set; }

    public int Order { get; set; }
}
