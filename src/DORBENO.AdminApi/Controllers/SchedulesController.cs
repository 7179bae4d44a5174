/*
 * Exposes admin HTTP endpoints under admin/schedules for listing, reading, creating, updating,
 * deleting, enabling and manually running schedules, and for looking up schedule types, restricted
 * to the PDAdminGroup role. Each action makes a single call to the schedules service and maps the
 * answer to a status. CodeResponse results are checked for a NotFound code, boolean results map
 * false to 404, and a null schedule type maps to 404. Schedule ids are bound from the route into
 * ScheduleRouteDTO, and the int constraint stops non-numeric ids from matching.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.AdminApi.Controllers;

[Authorize(Roles = "PDAdminGroup")]
[Route("admin/[controller]")]
[ApiController]
public class SchedulesController : ControllerBase
{
    /// <summary>
    /// Set once in the constructor and used by every action.
    /// </summary>
    private ISchedulesService _iSchedulesService;

    public SchedulesController(ISchedulesService schedulesService, ILogger<SchedulesController> logger)
    {
        _iSchedulesService = schedulesService;
    }

    // GET /schedules
    [HttpGet]
    [SwaggerOperation(Summary = "List schedules", Description = "Returns all schedules.")]
    [ProducesResponseType(typeof(CodeResponse<List<ScheduleListItemDTO>>), StatusCodes.Status200OK)]
    public async Task<IActionResult> GetAllSchedules()
    {
        var response = await _iSchedulesService.GetSchedulesAsync();
        return Ok(response);
    }

    // GET /schedules/{scheduleId}
    [HttpGet("{scheduleId:int}")]
    [SwaggerOperation(Summary = "Get schedule details", Description = "Returns details about a single schedule.")]
    [ProducesResponseType(typeof(CodeResponse<ScheduleDetailsDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> GetSchedule([FromRoute] ScheduleRouteDTO route)
    {
        var response = await _iSchedulesService.GetScheduleDetailsAsync(route.ScheduleId);
        // Only a NotFound code becomes a 404, with the same response as the body; any other code,
        // success or not, is sent with 200, so clients must read Code in the body.
        return response.Code == System.Net.HttpStatusCode.NotFound ? NotFound(response) : Ok(response);
    }

    // POST /schedules
    [HttpPost]
    [SwaggerOperation(Summary = "Create schedule", Description = "Creates a new schedule.")]
    [ProducesResponseType(typeof(CodeResponse<ScheduleDetailsDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<IActionResult> CreateSchedule([FromBody] ScheduleCreateRequestDTO request)
    {
        // Binding and validation errors are returned as a 400 carrying the ModelState error
        // dictionary, before the service is called.
        if (!ModelState.IsValid)
            return BadRequest(ModelState);

        var response = await _iSchedulesService.CreateScheduleAsync(request);
        return Ok(response);
    }

    // PUT /schedules/{scheduleId}
    [HttpPut("{scheduleId:int}")]
    [SwaggerOperation(Summary = "Update schedule", Description = "Updates an existing schedule.")]
    [ProducesResponseType(typeof(CodeResponse<ScheduleDetailsDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> UpdateSchedule(
        [FromRoute] ScheduleRouteDTO route,
        [FromBody] ScheduleUpdateRequestDTO request)
    {
        if (!ModelState.IsValid)
            return BadRequest(ModelState);

        // The id from the route picks the schedule to change, and the body supplies the new
        // values; a NotFound code in the response becomes 404 as in GetSchedule.
        var response = await _iSchedulesService.UpdateScheduleAsync(route.ScheduleId, request);
        return response.Code == System.Net.HttpStatusCode.NotFound ? NotFound(response) : Ok(response);
    }

    // DELETE /schedules/{scheduleId}
    [HttpDelete("{scheduleId:int}")]
    [SwaggerOperation(Summary = "Delete schedule", Description = "Deletes a schedule by ID.")]
    [ProducesResponseType(StatusCodes.Status204NoContent)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> DeleteSchedule([FromRoute] ScheduleRouteDTO route)
    {
        var success = await _iSchedulesService.DeleteScheduleAsync(route.ScheduleId);
        // False means nothing was deleted and yields 404 with a message object; true yields 204
        // with no body.
        return !success ? NotFound(new { message = "Schedule not found." }) : NoContent();
    }

    /// <summary>
    /// Update schedule status/enabled
    /// </summary>
    [HttpPatch("{scheduleId:int}/status")]
    [SwaggerOperation(Summary = "Update schedule status/enabled", Description = "Updates an existing schedule's status.")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> UpdateScheduleStatus([FromRoute] ScheduleRouteDTO route, [FromQuery] ScheduleStatusUpdateQueryDTO query)
    {
        // Enabled and StatusId are read from the query string and passed to the service unchanged;
        // a false result is reported as 404.
        var success = await _iSchedulesService.UpdateStatusAsync(route.ScheduleId, query.Enabled, query.StatusId);
        return !success ? NotFound(new { success = false, message = "Schedule not found." }) : Ok(new { success = true });
    }

    /// <summary>
    /// Run schedule manually
    /// </summary>
    [HttpPost("{scheduleId:int}/run")]
    [SwaggerOperation(Summary = "Run schedule manually", Description = "Triggers a schedule to run.")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<IActionResult> RunSchedule([FromRoute] ScheduleRouteDTO route)
    {
        var success = await _iSchedulesService.RunScheduleAsync(route.ScheduleId);
        // The service answers only true or false, so a missing schedule and one that cannot be
        // triggered get the same 404, whose message names the id.
        return !success ? NotFound(new { success = false, message = $"Schedule {route.ScheduleId} not found (or cannot be triggered)." }) : Ok(new { success = true, message = $"Schedule {route.ScheduleId} triggered successfully." });
    }

    /// <summary>
    /// The literal segment "types" cannot be taken for {scheduleId:int}, because the int constraint
    /// rejects it, so the two routes never collide.
    /// </summary>
    [HttpGet("types")]
    [SwaggerOperation(Summary = "List schedule types", Description = "Lists the schedule types.")]
    public async Task<IActionResult> ListScheduleTypes()
    {
        var types = await _iSchedulesService.ListScheduleTypesAsync();
        return Ok(types);
    }

    [HttpGet("types/{scheduleTypeId:int}")]
    [SwaggerOperation(Summary = "Get schedule type by id", Description = "Gets details about a schedule type by ID.")]
    public async Task<IActionResult> GetScheduleType(int scheduleTypeId)
    {
        var type = await _iSchedulesService.GetScheduleTypeByIdAsync(scheduleTypeId);
        // A null type becomes 404 with no body; otherwise the type is returned as it is.
        return type != null ? Ok(type) : NotFound();
    }
}
