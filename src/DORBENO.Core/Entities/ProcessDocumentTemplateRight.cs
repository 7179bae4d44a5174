namespace DORBENO.Core.Entities;

/// <summary>
/// A document template allowed for a directory group in a process, optionally its default.
/// </summary>
public class ProcessDocumentTemplateRight
{
    public int Id { get; set; }

    public Guid ProcessGuid { get; set; }

    public Guid GroupGuid { get; set; }

    public int DocumentTemplateId { get; set; }

    public bool IsDefault { get; set; }
}
