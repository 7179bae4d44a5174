using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

/// <summary>
/// Manages stored reports, runs their SQL and chooses the active one.
/// </summary>
public interface IReportsService
{
    /// <summary>
    /// Lists all reports.
    /// </summary>
    Task<List<ReportDetailsDTO>> GetReportsAsync();

    /// <summary>
    /// Gets one report, or null when it does not exist.
    /// </summary>
    Task<ReportDetailsDTO?> GetReportDetailsAsync(int reportId);

    /// <summary>
    /// Runs the report's stored SQL on the database; null when the report does not exist.
    /// </summary>
    Task<RunReportResultDTO?> RunReportAsync(int reportId);

    /// <summary>
    /// Makes the report the only active one; throws NotFoundException when it does not exist.
    /// </summary>
    Task<MakeActiveReportResponseDTO> UpdateStatusAsync(int reportId);

    /// <summary>
    /// Stores a new, inactive report.
    /// </summary>
    Task<CodeResponse<ReportDetailsDTO>> CreateReportAsync(CreateReportRequestDTO request);

    /// <summary>
    /// Changes a report's name, description and SQL; throws NotFoundException when it does not exist.
    /// </summary>
    Task<ReportDetailsDTO> UpdateReportAsync(int reportId, UpdateReportRequestDTO request);

    /// <summary>
    /// Deletes a report; false when it does not exist.
    /// </summary>
    Task<bool> DeleteReportAsync(int reportId);
}
