namespace DORBENO.Core.DTO;

/// <summary>
/// A document template in a list.
/// </summary>
public class DocumentTemplateListItemResponseDTO
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }
}
