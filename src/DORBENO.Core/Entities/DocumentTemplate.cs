namespace DORBENO.Core.Entities;

/// <summary>
/// A document template (also called a cabinet) with its fields.
/// </summary>
public class DocumentTemplate
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public List<DocumentTemplateField> Fields { get; set; } = new();
}
