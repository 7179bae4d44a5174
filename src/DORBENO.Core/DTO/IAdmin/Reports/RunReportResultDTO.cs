namespace DORBENO.Core.DTO.IAdmin.Reports;

/// <summary>
/// The result of running a report's SQL: the column names and the rows, each a list of values in column order.
/// </summary>
public class RunReportResultDTO
{
    public int ReportId { get; set; }

    public string ReportName { get; set; } = string.Empty;

    public List<string> Columns { get; set; } = [];

    public List<List<object?>> Rows { get; set; } = [];
}
