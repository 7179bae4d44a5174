namespace DORBENO.Core.DTO;

/// <summary>
/// One document with its content and field values.
/// </summary>
public class DocumentDTO : DocumentListItemDTO
{
}
