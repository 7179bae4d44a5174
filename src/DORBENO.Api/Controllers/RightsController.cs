/*
 * Lets members of one role read and change access rights. Both read actions take an id and a group
 * Guid from the query string, pair them with the caller's user name in a request object and return
 * the service's result with 200. The write action passes the request body, also paired with the
 * user name, to the service's UpdateRights. Only the write action catches exceptions, turning them
 * into a logged 500.
 */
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
/// The role check applies to every action here, so callers outside PDAdminGroup are refused before
/// any action body runs.
/// </summary>
[Authorize(Roles = "PDAdminGroup")]
[Route("api/[controller]")]
[ApiController]
public class RightsController(IRightsService rightsService,
    ILogger<QueueController> logger) : ControllerBase
{
    /// <summary>
    /// Gets the process rights for a specific process and group.
    /// </summary>
    /// <remarks>
    /// Gets the process rights for a specific process and group.
    /// </remarks>
    /// <param name="processId">Process ID to retrieve permissions for.</param>
    /// <param name="groupGuid">Group ID to retrieve permissions for.</param>
    [HttpGet("process")]
    [SwaggerOperation(Summary = "Gets the process rights", Description = "Gets the process rights for a specific process and group.")]
    [SwaggerResponse(StatusCodes.Status200OK, "Returns the list of process rights", typeof(Response<ProcessPermissionsDTO>))]
    [SwaggerResponse(StatusCodes.Status401Unauthorized, "If the token is invalid or missing")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "If an error occurs while retrieving the process rights")]
    public async Task<IActionResult> GetProcessRights([FromQuery] int processId, [FromQuery] Guid groupGuid)
    {
        // An empty or missing name ends the action with whatever result the helper put in
        // actionResult.
        var userName = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userName))
        {
            return actionResult!;
        }


        logger.LogInformation("User {UserName} is attempting to get rights", userName);
        // The target-typed new builds whatever request type ListProcessRights takes, filled with
        // the user name, process id and group Guid in that order.
        var response = await rightsService.ListProcessRights(new(userName, processId, groupGuid));
  
        // The service result is wrapped in 200 as it is; no ResponseMapper is used, and exceptions
        // from the service are not caught here.
        return Ok(response);
    }

    /// <summary>
    /// Gets the queue rights for a specific queue and group.
    /// </summary>
    /// <param name="queueId">Queue ID to retrieve permissions for.</param>
    /// <param name="groupGuid">Group ID to retrieve permissions for.</param>
    [HttpGet("queue")]
    [SwaggerOperation(Summary = "Gets the queue rights", Description = "Gets the queue rights for a specific queue and group.")]
    [SwaggerResponse(StatusCodes.Status200OK, "Returns the list of queue rights", typeof(Response<QueuePermissionDTO>))]
    [SwaggerResponse(StatusCodes.Status401Unauthorized, "If the token is invalid or missing")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "If an error occurs while retrieving the queue rights")]
    public async Task<IActionResult> GetQueuesRights([FromQuery] int queueId, [FromQuery] Guid groupGuid)
    {
        var userName = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userName))
        {
            return actionResult!;
        }


        // Same shape as the process lookup, with the queue id in place of the process id.
        var response = await rightsService.ListQueuesRights(new(userName, queueId, groupGuid));

        return Ok(response);
    }

    /// <summary>
    /// Inserts rights based on the provided request.
    /// </summary>

    [HttpPost()]
    [SwaggerOperation(Summary = "Inserts rights", Description = "Inserts rights based on the provided request.")]
    [SwaggerResponse(StatusCodes.Status200OK, "If the rights were successfully inserted.")]
    [SwaggerResponse(StatusCodes.Status401Unauthorized, "If the token is invalid or missing.")]
    [SwaggerResponse(StatusCodes.Status500InternalServerError, "If an error occurs while inserting the rights.")]
    public async Task<IActionResult> InsertRights([FromBody] RightRequest request)
    {
        var userName = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userName))
        {
            return actionResult!;
        }

        try
        {
            logger.LogInformation("User {UserName} is attempting to insert rights", userName);
            // Although the route is a POST for inserting, the body is passed to UpdateRights,
            // wrapped together with the caller's name.
            await rightsService.UpdateRights(new(userName, request));
            return Ok();
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "An error occurred while inserting rights for user {UserName}", userName);
            // Any exception from UpdateRights ends here, so the client gets this 500 rather than
            // the pipeline's default handling.
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while inserting rights." + ex.Message);
        }
    }
}
