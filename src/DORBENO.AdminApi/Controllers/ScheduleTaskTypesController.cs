/*
 * Exposes two read-only admin lookups for schedule tasks: the task types and the task action
 * types. Each lookup awaits one call on the injected schedule tasks service and returns the list
 * it gets as a 200 response. Any exception from the service is logged together with the exception
 * object. It is then turned into a 500 whose body carries success false and a fixed message, so
 * the exception text does not reach the caller.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Services.IAdmin;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.AdminApi.Controllers
{
    /// <summary>
    /// Only callers authenticated in the PDAdminGroup role reach these actions; the authorization
    /// layer rejects everyone else before an action runs.
    /// </summary>
    [Authorize(Roles = "PDAdminGroup")]
    [Route("admin/schedules/task-types")]
    [ApiController]
    public class ScheduleTaskTypesController : ControllerBase
    {
        readonly IScheduleTasksService _scheduleTasksService;
        readonly ILogger<ScheduleTaskTypesController> _logger;

        public ScheduleTaskTypesController(
            IScheduleTasksService scheduleTasksService,
            ILogger<ScheduleTaskTypesController> logger)
        {
            _scheduleTasksService = scheduleTasksService;
            _logger = logger;
        }

        /// <summary>
        /// Returns all available task types
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "Get all task types", Description = "Returns the list of schedule task types.")]
        public async Task<IActionResult> GetTaskTypes()
        {
            try
            {
                var taskTypes = await _scheduleTasksService.GetTaskTypesAsync();
                // The service result goes out unchanged as the body, so an empty list still
                // produces a 200 with an empty array.
                return Ok(taskTypes);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to load task types");
                return StatusCode(StatusCodes.Status500InternalServerError, new { success = false, message = "Failed to load task types" });
            }
        }

        /// <summary>
        /// Returns all available task action types
        /// </summary>
        [HttpGet("actions")]
        [SwaggerOperation(Summary = "Get all task action types", Description = "Returns the list of schedule task action types.")]
        public async Task<IActionResult> GetTaskActionTypes()
        {
            try
            {
                var taskActionTypes = await _scheduleTasksService.GetTaskActionTypesAsync();
                return Ok(taskActionTypes);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Failed to load task action types");
                return StatusCode(StatusCodes.Status500InternalServerError, new { success = false, message = "Failed to load task action types" });
            }
        }
    }
}
