namespace DORBENO.Core.DTO;

/// <summary>
/// A document template with its fields in their order.
/// </summary>
public class DocumentTemplateResponseDTO : DocumentTemplateListItemResponseDTO
{
    public List<DocumentTemplateFieldResponseDTO> Fields { get; set; } = new();
}
