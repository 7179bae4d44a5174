namespace DORBENO.Core.Models.Request;

/// <summary>
/// Sets field values of a document; fields left out keep their values.
/// </summary>
public class UpdateDocumentFieldListRequest
{
    public int DocumentId { get; set; }

    public List<DocumentFieldValueRequest> Fields { get; set; } = new();
}
