namespace DORBENO.Core.Models.Request;

/// <summary>
/// A field of a template being created or updated; without an Id it is a new field.
/// </summary>
public class DocumentTemplateFieldRequest
{
    public int? Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string FieldType { get; set; } = string.Empty;

    public bool IsRequired { get; set; }

    public int Order { get; set; }
}
