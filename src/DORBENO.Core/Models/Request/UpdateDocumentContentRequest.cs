namespace DORBENO.Core.Models.Request;

/// <summary>
/// Replaces the content of a document (base64 in JSON).
/// </summary>
public class UpdateDocumentContentRequest
{
    public int DocumentId { get; set; }

    public byte[] Content { get; set; } = Array.Empty<byte>();
}
