namespace DORBENO.Core.DTO.IAdmin.Reports;

/// <summary>
/// The new name, description and SQL of a report.
/// </summary>
public class UpdateReportRequestDTO
{
    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string Sql { get; set; } = string.Empty;
}
