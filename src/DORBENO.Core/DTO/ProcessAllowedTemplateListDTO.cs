namespace DORBENO.Core.DTO;

/// <summary>
/// A document template allowed for the user's groups in a process; <c>IsDefault</c> marks the default one.
/// </summary>
public record ProcessAllowedTemplateListDTO(int DocumentTemplateId, string Name, bool IsDefault);
