namespace DORBENO.Core.DTO;

/// <summary>
/// A document template with whether a group may use it in a process and whether it is the default.
/// </summary>
public class DocumentTemplateLimitResponseDTO
{
    public int DocumentTemplateId { get; set; }

    public string Name { get; set; } = string.Empty;

    public bool IsAllowed { get; set; }

    public bool IsDefault { get; set; }
}
