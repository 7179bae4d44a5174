namespace DORBENO.Core.Models.Request;

/// <summary>
/// Gives a document a new name.
/// </summary>
public class RenameDocumentRequest
{
    public int DocumentId { get; set; }

    public string Name { get; set; } = string.Empty;
}
