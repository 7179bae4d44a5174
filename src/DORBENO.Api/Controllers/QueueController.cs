/*
 * Serves the queues of one process to an authenticated caller. The action takes the caller's user
 * name from the request's token and builds a ListQueuesRequest from that name and the route's
 * process id. ResponseMapper then turns the service's result into the HTTP reply. Any exception
 * from the service or the mapping becomes a logged 500 with a fixed message.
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

[Authorize]
[Route("api/[controller]")]
[ApiController]
[SwaggerTag("Controller for managing queues.")]
public class QueueController(IQueueService queueService, ILogger<QueueController> logger) : ControllerBase
{
    /// <summary>
    /// Retrieves a list of queues for a specific process.
    /// </summary>
    /// <param name="processId">Process ID to retrieve queues for.</param>
    [HttpGet("{processId:int}")]
    [SwaggerOperation(Summary = "Retrieves a list of queues for a specific process.")]
    [ProducesResponseType(typeof(Response<ListQueuesResponseDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetQueues([FromRoute] int processId)
    {
        // The user name lookup sits outside the try block, so its failure path returns the
        // helper's own result rather than the 500 below.
        var userName = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userName))
        {
            // The null-forgiving operator relies on the helper setting actionResult whenever it
            // yields no name.
            return actionResult!;
        }

        try
        {
            logger.LogInformation("User {UserName} is attempting to retrieve queues for processId {processId}", userName, processId);
            var response = await queueService.ListQueues(new ListQueuesRequest(userName, processId));
            logger.LogInformation("Successfully retrieved {Queues} for user {UserName}",response, userName);
            // The status code comes from ResponseMapper, not from this action.
            return ResponseMapper<ListQueuesResponseDTO>.MapServiceResponse(response);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "An error occurred while retrieving queues for user {UserName}", userName);
            return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while retrieving queues.");
        }
    }
}
