namespace DORBENO.Core.DTO.IAdmin.Reports;

/// <summary>
/// A new report: its name, description and SQL.
/// </summary>
public class CreateReportRequestDTO
{
    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public string Sql { get; set; } = string.Empty;
}
