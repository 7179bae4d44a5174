/*
 * Returns a stored report with its SQL text and active flag, plus the times it was created and
 * last updated.
 */
namespace DORBENO.Core.DTO.IAdmin.Reports;

/// <summary>
/// A stored report with its SQL.
/// </summary>
public class ReportDetailsDTO
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string Sql { get; set; } = string.Empty;

    public bool IsActive { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }
}
