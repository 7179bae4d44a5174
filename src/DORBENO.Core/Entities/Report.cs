namespace DORBENO.Core.Entities;

/// <summary>
/// A stored report: SQL that is run on the database.
/// </summary>
public class Report
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string Sql { get; set; } = string.Empty;

    public bool IsActive { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }
}
