/*
 * Exposes admin HTTP endpoints under admin/reports for listing, reading, running, activating,
 * creating, updating and deleting reports, and only callers in the PDAdminGroup role reach them.
 * Each action forwards to the injected reports service and turns its result into a status code.
 * Actions that take a reportId reject zero or negative values with 400 before calling the service.
 * The details and run actions map a null result to 404. Only the listing action catches
 * exceptions; in the others a service exception propagates out of the action.
 */
using DORBENO.Core.DTO.IAdmin.Reports;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.AdminApi.Controllers;

[Authorize(Roles = "PDAdminGroup")]
[Route("admin/[controller]")]
[ApiController]
public class ReportsController : ControllerBase
{
    
    private readonly IReportsService _iReportsService;
    private readonly ILogger<ReportsController> _iLogger;

    public ReportsController(IReportsService reportsService, ILogger<ReportsController> logger)
    {
        _iReportsService = reportsService;
        _iLogger = logger;
    }

    [HttpGet]
    [SwaggerOperation(Summary = "Gets all reports", Description = "Returns all available reports.")]
    [ProducesResponseType(typeof(List<ReportDetailsDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetReports()
    {
        // Any exception from the service is logged with its stack trace and turned into a 500
        // whose body carries the exception message, so this action never lets an exception escape.
        try
        {
            var response = await _iReportsService.GetReportsAsync();
            return Ok(response);
        }
        catch (Exception ex)
        {
            _iLogger.LogError(ex, "Error while fetching reports");
            return StatusCode(StatusCodes.Status500InternalServerError, new { message = "Error fetching reports", error = ex.Message });
        }
    }

    /// <summary>
    /// Because of the :int constraint, a non-numeric segment such as admin/reports/abc/details
    /// matches no route, while a numeric one such as 0 or -3 reaches the action and is rejected
    /// with 400.
    /// </summary>
    [HttpGet("{reportId:int}/details")]
    [SwaggerOperation(Summary = "Get report details", Description = "Fetches details of a specific report.")]
    [ProducesResponseType(typeof(ReportDetailsDTO), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> GetReportDetails(int reportId)
    {
        if (reportId <= 0) return BadRequest("Invalid report ID.");
        
        var response = await _iReportsService.GetReportDetailsAsync(reportId);
        if (response == null)
        {
            return NotFound();
        }
    
        return Ok(response);
    }

    [HttpGet("{reportId:int}/run")]
    [SwaggerOperation(Summary = "Run a report", Description = "Executes the SQL for the report and returns results.")]
    [ProducesResponseType(typeof(RunReportResultDTO), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetReportResult(int reportId)
    {
        if (reportId <= 0) return BadRequest("Invalid report ID.");
        
        // The service returns null for an unknown report, and that becomes 404; otherwise its
        // result is serialized exactly as returned.
        var response = await _iReportsService.RunReportAsync(reportId);
        if (response == null)
        {
            return NotFound();
        }
    
        return Ok(response);
    }
    
    
    [HttpPatch("{reportId:int}/make-active")]
    [SwaggerOperation(Summary = "Makes a report active", Description = "Makes a report the active home page report and de-actives all other reports.")]
    [ProducesResponseType(typeof(MakeActiveReportResponseDTO), StatusCodes.Status200OK)]
    public async Task<IActionResult> SetReportStatus(int reportId)
    {
        if (reportId <= 0) return BadRequest("Invalid report ID.");
        
        // The result is returned with 200 whatever it holds; unlike the read actions, there is no
        // null-to-404 mapping here.
        var response = await _iReportsService.UpdateStatusAsync(reportId);
        return Ok(response);
    }
    
    [HttpPost]
    [SwaggerOperation(Summary = "Creates a new report")]
    [ProducesResponseType(typeof(CodeResponse<ReportDetailsDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<IActionResult> Create([FromBody] CreateReportRequestDTO request)
    {
        // This action has no id check, and the body goes straight to the service, whose result is
        // returned with 200.
        var response = await _iReportsService.CreateReportAsync(request);
        return Ok(response);
    }
    
    [HttpPut("{reportId:int}")]
    [SwaggerOperation(
        Summary = "Update report",
        Description = "Updates a report’s name, description and SQL."
    )]
    [ProducesResponseType(typeof(ReportDetailsDTO), StatusCodes.Status200OK)]
    public async Task<IActionResult> UpdateReport(int reportId, [FromBody] UpdateReportRequestDTO request)
    {
        if (reportId <= 0) return BadRequest("Invalid report ID.");
        
        var response = await _iReportsService.UpdateReportAsync(reportId, request);
        return Ok(response);
    }
    
    [HttpDelete("{reportId:int}")]
    [SwaggerOperation(
        Summary = "Delete report"
    )]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    public async Task<IActionResult> DeleteReport(int reportId)
    {
        if (reportId <= 0) return BadRequest("Invalid report ID.");
        
        // The service result is not inspected, so the caller gets 204 unless the service throws.
        await _iReportsService.DeleteReportAsync(reportId);
        return NoContent();
    }
}
