namespace DORBENO.Core.DTO;

/// <summary>
/// The fields of a document template in their order.
/// </summary>
public class DocumentTemplateFieldListResponseDTO
{
    public int DocumentTemplateId { get; set; }

    public List<DocumentTemplateFieldResponseDTO> Fields { get; set; } = new();
}
