/*
 * Stores, edits, deletes and runs reports kept in the Reports table through one DorbenoDbContext.
 * Reads project entities to DTOs with Mapster, and writes stamp UpdatedAt in UTC and save at once.
 * Running a report executes its stored SQL on the context's own connection and copies every column
 * name and row into a result DTO. Activation loads the chosen report with the currently active
 * ones so that only the chosen one stays active.
 */
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Entities;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services.Admin;

/// <summary>
/// Stores reports in the database and runs their SQL on the database connection.
/// </summary>
public class ReportsService(DorbenoDbContext context, ILogger<ReportsService> logger) : IReportsService
{
    /// <inheritdoc />
    public Task<List<ReportDetailsDTO>> GetReportsAsync() =>
        context.Reports.OrderBy(r => r.Id).ProjectToType<ReportDetailsDTO>().ToListAsync();

    /// <inheritdoc />
    public async Task<ReportDetailsDTO?> GetReportDetailsAsync(int reportId) =>
        (await context.Reports.FindAsync(reportId))?.Adapt<ReportDetailsDTO>();

    /// <inheritdoc />
    public async Task<RunReportResultDTO?> RunReportAsync(int reportId)
    {
        // FindAsync looks among tracked entities before querying, and an unknown id returns null
        // instead of throwing.
        var report = await context.Reports.FindAsync(reportId);
        if (report == null) return null;

        logger.LogInformation("Running report {ReportId} ({ReportName})", report.Id, report.Name);
        var result = new RunReportResultDTO { ReportId = report.Id, ReportName = report.Name };
        // The stored SQL runs as given: it is the report itself, written by an administrator.
        await context.Database.OpenConnectionAsync();
        try
        {
            // The command is created on the context's connection, which was opened explicitly
            // above so it stays open while the reader is used; the finally block closes it even
            // when the SQL throws.
            await using var command = context.Database.GetDbConnection().CreateCommand();
            command.CommandText = report.Sql;
            await using var reader = await command.ExecuteReaderAsync();
            // Column names are read before any row, so a query that returns no rows still yields
            // its headers.
            for (var i = 0; i < reader.FieldCount; i++) result.Columns.Add(reader.GetName(i));
            while (await reader.ReadAsync())
            {
                // Each row becomes a list in column order with database nulls turned into null, so
                // a row (5, NULL) becomes [5, null].
                result.Rows.Add(Enumerable.Range(0, reader.FieldCount)
                    .Select(i => reader.IsDBNull(i) ? null : reader.GetValue(i)).ToList());
            }
        }
        finally
        {
            await context.Database.CloseConnectionAsync();
        }
        return result;
    }

    /// <inheritdoc />
    public async Task<MakeActiveReportResponseDTO> UpdateStatusAsync(int reportId)
    {
        // Loads the target together with every active report in one query: with report 3 active
        // and target 7, report 3 becomes inactive and 7 active. An unknown target throws before
        // anything changes.
        var reports = await context.Reports.Where(r => r.IsActive || r.Id == reportId).ToListAsync();
        var report = reports.FirstOrDefault(r => r.Id == reportId)
            ?? throw new NotFoundException($"Report {reportId} not found.");
        foreach (var r in reports) r.IsActive = r == report;
        report.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
        logger.LogInformation("Report {ReportId} is now the active report", reportId);
        return new MakeActiveReportResponseDTO { ReportId = report.Id, Name = report.Name, IsActive = true };
    }

    /// <inheritdoc />
    public async Task<CodeResponse<ReportDetailsDTO>> CreateReportAsync(CreateReportRequestDTO request)
    {
        var report = request.Adapt<Report>();
        // Both timestamps share one value, and the database assigns the id during SaveChanges, so
        // the log and the returned DTO carry the stored id.
        report.CreatedAt = report.UpdatedAt = DateTime.UtcNow;
        context.Reports.Add(report);
        await context.SaveChangesAsync();
        logger.LogInformation("Created report {ReportId} ({ReportName})", report.Id, report.Name);
        return CodeResponse<ReportDetailsDTO>.Ok(report.Adapt<ReportDetailsDTO>());
    }

    /// <inheritdoc />
    public async Task<ReportDetailsDTO> UpdateReportAsync(int reportId, UpdateReportRequestDTO request)
    {
        var report = await context.Reports.FindAsync(reportId)
            ?? throw new NotFoundException($"Report {reportId} not found.");
        // Mapping onto the tracked entity copies the request's values into it, so SaveChanges
        // writes them.
        request.Adapt(report);
        report.UpdatedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
        logger.LogInformation("Updated report {ReportId}", reportId);
        return report.Adapt<ReportDetailsDTO>();
    }

    /// <inheritdoc />
    public async Task<bool> DeleteReportAsync(int reportId)
    {
        // Issues a single DELETE without loading the entity; a nonzero affected count means the
        // report existed.
        var deleted = await context.Reports.Where(r => r.Id == reportId).ExecuteDeleteAsync() > 0;
        logger.LogInformation("Delete of report {ReportId}: {Deleted}", reportId, deleted);
        return deleted;
    }
}
