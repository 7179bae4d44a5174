/*
 * Reads, edits, adds and deletes the documents of work items, with their template field values.
 * Every path passes through CheckWorkItemAsync, usually via FindDocumentAsync. That check throws
 * when the work item is missing, the user lacks the queue right, or, for a change, another user
 * holds the lock. Some methods let these exceptions reach the caller, while ChangeDocumentAsync
 * and AddDocument turn the lock's InvalidOperationException into a Conflict response. Field values
 * are checked against the document's template before any is written. Deletes and additions also
 * write a tracking record in the same save.
 */
using System.Net;
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.Services.Helpers;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Reads and changes the documents of work items, checking the user's rights on the work item's queue
/// and the work item's lock.
/// </summary>
public class DocumentService(DorbenoDbContext context, RightsHelper rightsHelper, ILogger<DocumentService> logger) : IDocumentService
{
    /// <inheritdoc />
    public async Task<Response<List<DocumentListItemDTO>>> ListDocumentFields(DocumentsRequest request)
    {
        // Throws before any document is read when the work item is missing or the user lacks the
        // View right.
        await CheckWorkItemAsync(request.UserName, request.WorkItemReferenceId, ATRightAllowRight.View);
        // Soft-deleted documents are left out; field values are loaded so the DTOs carry them.
        var documents = await context.Documents.Include(d => d.FieldValues)
            .Where(d => d.WorkItemId == request.WorkItemReferenceId && !d.IsDeleted).OrderBy(d => d.Id).ToListAsync();
        // With IncludingDocumentContent false, each DTO's Content is null; each DocumentDTO is
        // returned as a DocumentListItemDTO.
        return Response<List<DocumentListItemDTO>>.Ok(
            documents.Select(d => ToDto(d, request.IncludingDocumentContent)).ToList<DocumentListItemDTO>());
    }

    /// <inheritdoc />
    public async Task<DocumentDTO> GetDocument(DocumentRequest request) =>
        ToDto(await FindDocumentAsync(request.UserName, request.DocumentId, ATRightAllowRight.View)
            ?? throw new NotFoundException($"Document {request.DocumentId} not found."));

    /// <inheritdoc />
    public Task<Response<DocumentDTO>> RenameDocument(string userName, RenameDocumentRequest request) =>
        ChangeDocumentAsync(userName, request.DocumentId, d => d.Name = request.Name);

    /// <inheritdoc />
    public Task<Response<DocumentDTO>> UpdateDocumentContent(string userName, UpdateDocumentContentRequest request) =>
        ChangeDocumentAsync(userName, request.DocumentId, d => d.Content = request.Content);

    /// <inheritdoc />
    public async Task UpdateDocumentFields(string userName, UpdateDocumentFieldListRequest request)
    {
        // Unlike ChangeDocumentAsync, this path does not catch a lock held by another user, so it
        // reaches the caller as InvalidOperationException.
        var document = await FindDocumentAsync(userName, request.DocumentId, ATRightAllowRight.Edit)
            ?? throw new NotFoundException($"Document {request.DocumentId} not found.");
        // Every field is checked before any value changes, so an unknown field leaves the document
        // untouched and nothing is saved.
        if (!await SetFieldValuesAsync(document, request.Fields))
        {
            throw new ArgumentException($"A field does not belong to the template of document {request.DocumentId}.");
        }

        // Stamped only once the field values have been applied.
        document.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
    }

    /// <inheritdoc />
    public async Task<Response<string>> DeleteDocument(string userName, int documentId, bool permanently)
    {
        // A soft-deleted document can still be removed for good, but not hidden a second time.
        var document = await FindDocumentAsync(userName, documentId, ATRightAllowRight.Delete, permanently)
            ?? throw new NotFoundException($"Document {documentId} not found.");
        // A permanent delete removes the row; otherwise the document is only flagged, and later
        // reads skip it.
        if (permanently)
        {
            context.Documents.Remove(document);
        }
        else
        {
            document.IsDeleted = true;
            document.UpdatedAt = DateTime.UtcNow;
        }

        // Both kinds of delete write the same tracking record, which is stored in one
        // SaveChangesAsync together with the delete.
        context.AddTrackingRecord(document.WorkItemId, userName, "DocumentDeleted", document.Name);
        await context.SaveChangesAsync();
        logger.LogInformation("User {UserName} deleted document {DocumentId} (permanently: {Permanently})", userName, documentId, permanently);
        return Response<string>.Ok($"Document {documentId} deleted.");
    }

    /// <inheritdoc />
    public async Task<Response<DocumentDTO>> AddDocument(string userName, AddDocumentRequest request)
    {
        // Existence is checked before rights, so a missing work item or template gives BadRequest
        // instead of the NotFoundException that CheckWorkItemAsync would throw.
        if (!await context.WorkItems.AnyAsync(w => w.Id == request.WorkItemReferenceId)
            || !await context.DocumentTemplates.AnyAsync(t => t.Id == request.DocumentTemplateId))
        {
            return Response<DocumentDTO>.Fail(HttpStatusCode.BadRequest, "Work item or document template not found.");
        }

        // Only the lock conflict is caught here and answered with Conflict.
        try
        {
            await CheckWorkItemAsync(userName, request.WorkItemReferenceId, ATRightAllowRight.Edit);
        }
        catch (InvalidOperationException ex)
        {
            return Response<DocumentDTO>.Fail(HttpStatusCode.Conflict, ex.Message);
        }

        var now = DateTime.UtcNow;
        // The name falls back to an empty string when none is given, and both timestamps share one
        // value.
        var document = new Document
        {
            WorkItemId = request.WorkItemReferenceId,
            DocumentTemplateId = request.DocumentTemplateId,
            Name = request.DocumentName ?? string.Empty,
            Content = request.Content,
            CreatedBy = userName,
            CreatedAt = now,
            UpdatedAt = now
        };
        // DocumentTemplateId is already set, so the fields are checked against the requested
        // template. On failure the document was never added to the context.
        if (!await SetFieldValuesAsync(document, request.FieldValues))
        {
            return Response<DocumentDTO>.Fail(HttpStatusCode.BadRequest, "A field does not belong to the document template.");
        }

        // The document and its tracking record are saved together; the save fills in the
        // document's Id before it is logged and returned.
        context.Documents.Add(document);
        context.AddTrackingRecord(document.WorkItemId, userName, "DocumentAdded", document.Name);
        await context.SaveChangesAsync();
        logger.LogInformation("User {UserName} added document {DocumentId} to work item {WorkItemId}", userName, document.Id, document.WorkItemId);
        return Response<DocumentDTO>.Ok(ToDto(document));
    }

    /// <summary>
    /// Loads a document with its field values (deleted ones only when asked) and checks the right
    /// on its work item; null when there is no such document.
    /// </summary>
    private async Task<Document?> FindDocumentAsync(string userName, int documentId, ATRightAllowRight right, bool includingDeleted = false)
    {
        // includingDeleted is true only for a permanent delete, so other operations never see
        // soft-deleted documents.
        var document = await context.Documents.Include(d => d.FieldValues)
            .FirstOrDefaultAsync(d => d.Id == documentId && (includingDeleted || !d.IsDeleted));
        // The right check runs only for a found document; a missing one returns null, and each
        // caller decides how to report it.
        if (document != null)
        {
            await CheckWorkItemAsync(userName, document.WorkItemId, right);
        }

        return document;
    }

    /// <summary>
    /// Applies a change to a document the user may edit; an unknown document gives NotFound and a
    /// lock held by another user Conflict.
    /// </summary>
    private async Task<Response<DocumentDTO>> ChangeDocumentAsync(string userName, int documentId, Action<Document> change)
    {
        Document? document;
        try
        {
            // Asking for the Edit right also makes CheckWorkItemAsync check the lock.
            document = await FindDocumentAsync(userName, documentId, ATRightAllowRight.Edit);
        }
        catch (InvalidOperationException ex)
        {
            return Response<DocumentDTO>.Fail(HttpStatusCode.Conflict, ex.Message);
        }

        if (document == null)
        {
            return Response<DocumentDTO>.Fail(HttpStatusCode.NotFound, $"Document {documentId} not found.");
        }

        // Applies the caller's single change (name or content) to the tracked document before
        // stamping UpdatedAt and saving.
        change(document);
        document.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
        return Response<DocumentDTO>.Ok(ToDto(document));
    }

    /// <summary>
    /// Checks that the work item exists, that the user holds <paramref name="right"/> on its queue
    /// and, for changes, that no other user holds its lock.
    /// </summary>
    private async Task CheckWorkItemAsync(string userName, int workItemId, ATRightAllowRight right)
    {
        // FindAsync looks the work item up by primary key.
        var workItem = await context.WorkItems.FindAsync(workItemId)
            ?? throw new NotFoundException($"Work item {workItemId} not found.");
        // Throws ForbiddenAccessException when the user lacks the right on the work item's queue.
        if (!await rightsHelper.HasQueueRightAsync(userName, workItem.QueueId, right))
        {
            throw new ForbiddenAccessException($"The {right} right on the queue of work item {workItemId} is missing.");
        }

        // View never checks the lock. Every other right needs the lock to be free or held by this
        // user, compared ignoring case, so "admin" matches "ADMIN".
        if (right != ATRightAllowRight.View && workItem.LockedBy != null
            && !string.Equals(workItem.LockedBy, userName, StringComparison.OrdinalIgnoreCase))
        {
            throw new InvalidOperationException($"Work item {workItemId} is locked by {workItem.LockedBy}.");
        }
    }

    /// <summary>
    /// Sets the given field values on the document; false when a field is not of its template.
    /// </summary>
    private async Task<bool> SetFieldValuesAsync(Document document, List<DocumentFieldValueRequest> fields)
    {
        // Ids of all fields belonging to the document's template.
        var templateFieldIds = await context.DocumentTemplateFields
            .Where(f => f.DocumentTemplateId == document.DocumentTemplateId).Select(f => f.Id).ToListAsync();
        // Checking before the loop makes the change all-or-nothing; an empty list passes and
        // changes nothing.
        if (fields.Any(f => !templateFieldIds.Contains(f.DocumentTemplateFieldId)))
        {
            return false;
        }

        foreach (var field in fields)
        {
            // A stored value for the field is overwritten, otherwise a new one is added. If the
            // request names field 4 twice, the second entry finds the value added by the first, so
            // the last value wins.
            var value = document.FieldValues.FirstOrDefault(v => v.DocumentTemplateFieldId == field.DocumentTemplateFieldId);
            if (value == null)
            {
                document.FieldValues.Add(value = new DocumentFieldValue { DocumentTemplateFieldId = field.DocumentTemplateFieldId });
            }

            value.Value = field.Value;
        }

        return true;
    }

    private static DocumentDTO ToDto(Document document, bool withContent = true)
    {
        var dto = document.Adapt<DocumentDTO>();
        // The whole document is mapped first, and Content is cleared afterwards when it is not
        // wanted.
        dto.Content = withContent ? dto.Content : null;
        return dto;
    }
}
