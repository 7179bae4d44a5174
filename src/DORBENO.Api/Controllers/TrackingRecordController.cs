/*
 * Serves the tracking history of one work item. The caller is identified by the e-mail read from
 * the token, which goes into a TrackingRecordRequest as the user name. ResponseMapper turns the
 * service's result into the HTTP reply.
 */
using DORBENO.Api.Helpers;
using DORBENO.Api.OptionsSetup;
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.Api.Controllers;

/// <summary>
/// Controller for managing tracking records.
/// </summary>
[Authorize]
[Route("api/[controller]")]
[ApiController]
[SwaggerTag("Controller for managing tracking.")]
public class TrackingRecordController(ITrackingRecordService trackingRecordService, ILogger<TrackingRecordController> logger) : ControllerBase
{
    /// <summary>
    /// Retrieves a list of tracking records for a specific work item.
    /// </summary>
    /// <param name="workItemId">Work item ID to retrieve tracking records for.</param>
    /// <returns>A List of tracking records.</returns>
    [HttpGet("{workItemId:int}")]
    [SwaggerOperation(Summary = "Retrieves a list of processes for the authenticated user.")]
    [ProducesResponseType(typeof(IReadOnlyCollection<TrackingRecordListItemDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetTrackingRecords([FromRoute] int workItemId)
    {
        // Declared outside the try so the value read inside it stays in scope for the service call
        // below.
        string? userName;

        try
        {
            // Unlike the other actions, this reads the e-mail directly; only a thrown exception
            // leads to 401, and a returned null is passed on.
            userName = JwtTokenHelper.GetUserEmailFromToken(HttpContext);
            logger.LogInformation("User {UserName} is attempting to retrieve tracking records for WorkItem {workItemId}", userName, workItemId);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "Error retrieving user email from token.");
            // The 401 body is an anonymous object carrying a fixed error text and the exception's
            // message.
            return Unauthorized(new { error = "Invalid or missing token", details = ex.Message });
        }

        // Exceptions from the service or the mapping are not caught in this action.
        var response = await trackingRecordService.ListTrackingRecords(new TrackingRecordRequest(userName, workItemId));
        return ResponseMapper<List<TrackingRecordListItemDTO>>.MapServiceResponse(response);
    }
}
