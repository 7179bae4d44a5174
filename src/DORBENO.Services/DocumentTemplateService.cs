/*
 * Reads and maintains document templates, each holding an ordered list of fields, and reports
 * which templates a given process and group pair may use. LoadAsync is the shared loader for
 * reading and updating a template with its fields. Apply copies the editable settings of a field
 * request onto a field entity, both when creating and when updating. Updating a template
 * reconciles its fields with the request: fields whose Id is absent from the request are deleted
 * together with every stored value for them, listed fields are updated, and the rest are added.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Reads and maintains document templates (cabinets) and their fields.
/// </summary>
public class DocumentTemplateService(DorbenoDbContext context, ILogger<DocumentTemplateService> logger) : IDocumentTemplateService
{
    /// <inheritdoc />
    public async Task<Response<IReadOnlyCollection<DocumentTemplateListItemResponseDTO>>> ListDocumentTemplates(BaseRequest request) =>
        Response<IReadOnlyCollection<DocumentTemplateListItemResponseDTO>>.Ok(
            await context.DocumentTemplates.OrderBy(t => t.Name).ProjectToType<DocumentTemplateListItemResponseDTO>().ToListAsync());

    /// <inheritdoc />
    public async Task<Response<DocumentTemplateResponseDTO>> GetDocumentTemplateDataById(GetDocumentTemplateRequest request)
    {
        // An unknown id throws NotFoundException rather than returning a failed response.
        var template = await LoadAsync(request.TemplateId) ?? throw new NotFoundException($"Document template {request.TemplateId} not found.");
        return Response<DocumentTemplateResponseDTO>.Ok(template.Adapt<DocumentTemplateResponseDTO>());
    }

    /// <inheritdoc />
    public async Task<Response<DocumentTemplateFieldListResponseDTO>> GetDocumentTemplateFieldsById(GetDocumentTemplateRequest request)
    {
        var template = await LoadAsync(request.TemplateId) ?? throw new NotFoundException($"Document template {request.TemplateId} not found.");
        // Fields come in LoadAsync's order, by Order and then by Id.
        return Response<DocumentTemplateFieldListResponseDTO>.Ok(new DocumentTemplateFieldListResponseDTO
        {
            DocumentTemplateId = template.Id,
            Fields = template.Fields.Adapt<List<DocumentTemplateFieldResponseDTO>>()
        });
    }

    /// <inheritdoc />
    public async Task<Response<List<DocumentTemplateLimitResponseDTO>>> GetLimitDocumentTemplatesDataById(GetDocumentLimitTemplatesRequest request)
    {
        // Rights rows for this exact process and group pair; with none, every template is shown as
        // not allowed.
        var rows = await context.ProcessDocumentTemplateRights
            .Where(r => r.ProcessGuid == request.ProcessId && r.GroupGuid == request.GroupId).ToListAsync();
        var templates = await context.DocumentTemplates.OrderBy(t => t.Name).ToListAsync();
        // Every template is listed. For example, with rows for template 3 (not default) and
        // template 5 (default), 3 is allowed, 5 is allowed and default, and all others are
        // neither.
        return Response<List<DocumentTemplateLimitResponseDTO>>.Ok(templates.Select(t => new DocumentTemplateLimitResponseDTO
        {
            DocumentTemplateId = t.Id,
            Name = t.Name,
            IsAllowed = rows.Any(r => r.DocumentTemplateId == t.Id),
            IsDefault = rows.Any(r => r.DocumentTemplateId == t.Id && r.IsDefault)
        }).ToList());
    }

    /// <inheritdoc />
    public async Task<int> CreateDocumentTemplate(CreateDocumentTemplateRequest request)
    {
        // Fields are attached to the new template, so one SaveChangesAsync inserts the template
        // and its fields; the Id is known only after that save.
        var template = new DocumentTemplate { Name = request.Name, Description = request.Description };
        foreach (var field in request.Fields)
        {
            template.Fields.Add(Apply(field, new DocumentTemplateField()));
        }

        context.DocumentTemplates.Add(template);
        await context.SaveChangesAsync();
        logger.LogInformation("Created document template {TemplateId} {Name}", template.Id, template.Name);
        return template.Id;
    }

    /// <inheritdoc />
    public async Task UpdateDocumentCabinet(UpdateDocumentTemplateRequest request)
    {
        var template = await LoadAsync(request.Id) ?? throw new NotFoundException($"Document template {request.Id} not found.");
        template.Name = request.Name;
        template.Description = request.Description;

        // For example, template fields 1, 2 and 3 with request ids 1 and 3 plus one field without
        // an Id give removedIds [2]. The list is computed before new fields are added, so new
        // fields never land in it.
        var removedIds = template.Fields.Select(f => f.Id).Except(request.Fields.Where(f => f.Id != null).Select(f => f.Id!.Value)).ToList();
        // Stored values of removed fields are deleted first, for every document using them, and
        // then the fields themselves.
        context.DocumentFieldValues.RemoveRange(
            await context.DocumentFieldValues.Where(v => removedIds.Contains(v.DocumentTemplateFieldId)).ToListAsync());
        context.DocumentTemplateFields.RemoveRange(template.Fields.Where(f => removedIds.Contains(f.Id)));

        foreach (var field in request.Fields)
        {
            // A field whose Id is not one of this template's fields is added as a new one.
            var existing = template.Fields.FirstOrDefault(f => f.Id > 0 && f.Id == field.Id);
            if (existing == null)
            {
                // A new field goes into the template's collection and is inserted by the save.
                template.Fields.Add(existing = new DocumentTemplateField());
            }

            // Apply overwrites name, type, required flag and order; an existing field keeps its
            // Id.
            Apply(field, existing);
        }

        // One save writes the removals, updates and insertions together.
        await context.SaveChangesAsync();
        logger.LogInformation("Updated document template {TemplateId}, removed fields {FieldIds}", template.Id, removedIds);
    }

    /// <summary>
    /// Loads a template with its fields in their order.
    /// </summary>
    private async Task<DocumentTemplate?> LoadAsync(int templateId) =>
        await context.DocumentTemplates.Include(t => t.Fields.OrderBy(f => f.Order).ThenBy(f => f.Id))
            .FirstOrDefaultAsync(t => t.Id == templateId);

    /// <summary>
    /// Returns the same field instance so it can be used inline when adding to a collection.
    /// </summary>
    private static DocumentTemplateField Apply(DocumentTemplateFieldRequest request, DocumentTemplateField field)
    {
        field.Name = request.Name;
        field.FieldType = request.FieldType;
        field.IsRequired = request.IsRequired;
        field.Order = request.Order;
        return field;
    }
}
