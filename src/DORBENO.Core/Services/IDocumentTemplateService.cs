using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Reads and maintains document templates (cabinets) and their fields.
/// </summary>
public interface IDocumentTemplateService
{
    /// <summary>
    /// Lists every document template.
    /// </summary>
    Task<Response<IReadOnlyCollection<DocumentTemplateListItemResponseDTO>>> ListDocumentTemplates(BaseRequest request);

    /// <summary>
    /// Gets a template with its fields; an unknown id throws <see cref="Exceptions.NotFoundException"/>.
    /// </summary>
    Task<Response<DocumentTemplateResponseDTO>> GetDocumentTemplateDataById(GetDocumentTemplateRequest request);

    /// <summary>
    /// Gets the fields of a template; an unknown id throws <see cref="Exceptions.NotFoundException"/>.
    /// </summary>
    Task<Response<DocumentTemplateFieldListResponseDTO>> GetDocumentTemplateFieldsById(GetDocumentTemplateRequest request);

    /// <summary>
    /// Lists every template with whether the group may use it in the process and whether it is the default.
    /// </summary>
    Task<Response<List<DocumentTemplateLimitResponseDTO>>> GetLimitDocumentTemplatesDataById(GetDocumentLimitTemplatesRequest request);

    /// <summary>
    /// Creates a template with its fields and returns its id.
    /// </summary>
    Task<int> CreateDocumentTemplate(CreateDocumentTemplateRequest request);

    /// <summary>
    /// Renames a template and changes, adds and removes its fields (removed fields lose their values).
    /// Throws <see cref="Exceptions.NotFoundException"/> for an unknown template.
    /// </summary>
    Task UpdateDocumentCabinet(UpdateDocumentTemplateRequest request);
}
