namespace DORBENO.Core.DTO.IAdmin.Reports;

/// <summary>
/// The report that is now the only active one.
/// </summary>
public class MakeActiveReportResponseDTO
{
    public int ReportId { get; set; }

    public string Name { get; set; } = string.Empty;

    public bool IsActive { get; set; }
}
