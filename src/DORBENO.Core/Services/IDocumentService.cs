using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Reads and changes the documents of work items. Changes need <c>Edit</c> (delete <c>Delete</c>) on
/// the work item's queue and are refused while another user holds the work item's lock: rename,
/// content update and add answer <c>Conflict</c>, the others throw <see cref="InvalidOperationException"/>.
/// </summary>
public interface IDocumentService
{
    /// <summary>
    /// Lists the documents of a work item with their field values, their content only when asked.
    /// Throws <see cref="Exceptions.NotFoundException"/> for an unknown work item.
    /// </summary>
    Task<Response<List<DocumentListItemDTO>>> ListDocumentFields(DocumentsRequest request);

    /// <summary>
    /// Gets one document with its content and field values.
    /// Throws <see cref="Exceptions.NotFoundException"/> for an unknown or deleted document.
    /// </summary>
    Task<DocumentDTO> GetDocument(DocumentRequest request);

    /// <summary>
    /// Renames a document; an unknown document gives <c>NotFound</c>.
    /// </summary>
    Task<Response<DocumentDTO>> RenameDocument(string userName, RenameDocumentRequest request);

    /// <summary>
    /// Replaces the content of a document; an unknown document gives <c>NotFound</c>.
    /// </summary>
    Task<Response<DocumentDTO>> UpdateDocumentContent(string userName, UpdateDocumentContentRequest request);

    /// <summary>
    /// Sets field values of a document.
    /// Throws <see cref="Exceptions.NotFoundException"/> for an unknown document.
    /// </summary>
    Task UpdateDocumentFields(string userName, UpdateDocumentFieldListRequest request);

    /// <summary>
    /// Marks a document deleted, or removes it with its field values when <paramref name="permanently"/>.
    /// Throws <see cref="Exceptions.NotFoundException"/> for an unknown document.
    /// </summary>
    Task<Response<string>> DeleteDocument(string userName, int documentId, bool permanently);

    /// <summary>
    /// Adds a document with its field values to a work item; a missing work item or template
    /// gives an unsuccessful response.
    /// </summary>
    Task<Response<DocumentDTO>> AddDocument(string userName, AddDocumentRequest request);
}
