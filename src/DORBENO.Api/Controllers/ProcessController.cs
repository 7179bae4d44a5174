using DORBENO.Api.OptionsSetup;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.Api.Controllers;

/// <summary>
/// Controller for managing processes.
/// </summary>
/// <param name="processService">The process service.</param>
/// <param name="processDocumentTemplateRightsService">The process document template rights service.</param>
/// <param name="logger">The logger.</param>
[Authorize]
[Route("api/[controller]")]
[ApiController]
[SwaggerTag("Controller for managing processes.")]
public class ProcessController(IProcessService processService,
    IProcessDocumentTemplateRightsService processDocumentTemplateRightsService, ILogger<ProcessController> logger) : ControllerBase
{
    /// <summary>
    /// Retrieves a list of processes for the authenticated user.
    /// </summary>
    /// <param name="latestVersion">Indicates whether to retrieve the latest version of the processes.</param>
    /// <returns>A List of processes.</returns>
    [HttpGet("list")]
    [SwaggerOperation(Summary = "Retrieves a list of processes for the authenticated user.")]
    [ProducesResponseType(typeof(IReadOnlyCollection<List<ProcessListItemDTO>>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> ListProcesses([FromQuery] bool latestVersion = false)
    {
        var userNameResult = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userNameResult))
        {
            return actionResult!;
        }

        logger.LogInformation("Fetching processes for user {UserName}", userNameResult);
       
        var response = await processService.ListProcesses(new ListProcessRequest(userNameResult, latestVersion: latestVersion));
        logger.LogInformation("Successfully fetched {Process} processes for user {UserName}",response, userNameResult);
        return Ok(response);
    }

    /// <summary>
    /// Retrieves the permissions for a specific process.
    /// </summary>
    /// <param name="processId">Process ID to retrieve permissions for.</param>
    [HttpGet("{processId:int}/permissions")]
    [SwaggerOperation(Summary = "Retrieves the permissions for a specific process.")]
    [ProducesResponseType(typeof(IEnumerable<ATRightAllowRight>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetProcessPermissions([FromRoute] int processId)
    {
        var userName = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userName))
        {
            return actionResult!;
        }

        var permissions = await processService.ListProcessesPermissions(new (userName, processId));

        return Ok(permissions);
    }

    /// <summary>
    /// Retrieves the allowed templates for a specific process.
    /// </summary>
    /// <param name="processId">Process ID to retrieve allowed templates for.</param>
    [HttpGet("{processId:int}/allowed-templates")]
    [SwaggerOperation(Summary = "Retrieves the allowed templates for a specific process.")]
    [ProducesResponseType(typeof(IEnumerable<ProcessAllowedTemplateListDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> GetAllowedTemplatesForProcess([FromRoute] int processId)
    {
        var userName = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userName))
        {
            return actionResult!;
        }

        var response = await processService.ListProcessesAllowedTemplates(new (userName, processId));

        return Ok(response);
    }

    /// <summary>
    /// Updates the default template for a process.
    /// </summary>
    /// <param name="request">process Request instance containing the required information.</param>
    [HttpPatch("template")]
    [SwaggerOperation(Summary = "Updates the default template for a process.")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> UpdateProcessDefaultTemplate([FromBody] UpdateProcessDefaultTemplateRequest request)
    {

        await processService.UpdateProcessDefaultTemplate(request);

        return Ok();
    }
    
    /// <summary>
    /// Updates the default template for a process.
    /// </summary>
    /// <param name="request">process Request instance containing the required information.</param>
    [HttpPatch("limit-template")]
    [SwaggerOperation(Summary = "Updates the default template for a process.")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status500InternalServerError)]
    public async Task<IActionResult> UpdateProcessLimitTemplate([FromBody] List<UpdateProcessDefaultTemplateRequest> request)
    {
        if (request == null || !request.Any())
        {
            return BadRequest("The request must contain at least one item.");
        }
        
        await processDocumentTemplateRightsService.UpdateProcessLimitTemplate(request);

        return Ok();
    }
}
