/*
 * Admin endpoints for the tasks under one schedule, addressed by integer schedule and task IDs in
 * the route that bind into route DTOs. Each action makes one call on the schedule tasks service
 * and maps its answer to an HTTP result. For CodeResponse results, only a NotFound code becomes
 * 404 and everything else becomes 200 with the response as body. The delete and run calls return a
 * boolean, where false means 404. No try/catch wraps the service calls, so exceptions propagate
 * out of the actions.
 */
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.AdminApi.Controllers
{
    [Authorize(Roles = "PDAdminGroup")]
    [Route("admin/schedules/{scheduleId:int}/[controller]")]
    [ApiController]
    public class TasksController : ControllerBase
    {
        readonly IScheduleTasksService _scheduleTasksService;

        public TasksController(
            IScheduleTasksService scheduleTasksService,
            ILogger<TasksController> logger)
        {
            _scheduleTasksService = scheduleTasksService;
        }

        /// <summary>
        /// Returns all tasks for the requested schedule
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "List all tasks for a schedule", Description = "Returns the list of tasks for a schedule.")]
        [ProducesResponseType(typeof(CodeResponse<List<ScheduleTaskDTO>>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public async Task<IActionResult> GetTasks([FromRoute] ScheduleRouteDTO route)
        {
            var result = await _scheduleTasksService.GetTasksAsync(route.ScheduleId);
            // Only a NotFound code maps to 404; any other code, for example a BadRequest from the
            // service, is still sent as 200 with the result as body.
            return result.Code == System.Net.HttpStatusCode.NotFound ? NotFound(result) : Ok(result);
        }

        /// <summary>
        /// Returns a single task and its details
        /// </summary>
        [HttpGet("{taskId:int}")]
        [SwaggerOperation(Summary = "Get task details by ID", Description = "Returns details about a single task.")]
        [ProducesResponseType(typeof(CodeResponse<ScheduleTaskDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<IActionResult> GetTask([FromRoute] ScheduleTaskRouteDTO route)
        {
            var result = await _scheduleTasksService.GetTaskAsync(route.TaskId);
            return result.Code == System.Net.HttpStatusCode.NotFound ? NotFound(result) : Ok(result);
        }

        /// <summary>
        /// Creates a new task for the requested schedule
        /// </summary>
        [HttpPost]
        [SwaggerOperation(Summary = "Create a new task for a schedule", Description = "Creates a new task for a schedule.")]
        [ProducesResponseType(typeof(CodeResponse<ScheduleTaskDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public async Task<IActionResult> CreateTask(
            [FromRoute] ScheduleRouteDTO route,
            [FromBody] ScheduleTaskRequestDTO request)
        {
            // Invalid model state returns 400 carrying the validation errors, before the service
            // is called.
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The schedule ID comes from the route and the task fields from the body; the result
            // is mapped the same way as in GetTasks.
            var result = await _scheduleTasksService.CreateTaskAsync(route.ScheduleId, request);
            return result.Code == System.Net.HttpStatusCode.NotFound ? NotFound(result) : Ok(result);
        }

        /// <summary>
        /// Updates an existing task
        /// </summary>
        [HttpPut("{taskId:int}")]
        [SwaggerOperation(Summary = "Update a task", Description = "Updates an existing schedule task.")]
        [ProducesResponseType(typeof(CodeResponse<ScheduleTaskDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<IActionResult> UpdateTask(
            [FromRoute] ScheduleTaskRouteDTO route,
            [FromBody] ScheduleTaskRequestDTO request)
        {
            if (!ModelState.IsValid)
                return BadRequest(ModelState);

            // The task ID from the route selects the task to update; the result is mapped the same
            // way as in GetTasks.
            var result = await _scheduleTasksService.UpdateTaskAsync(route.TaskId, request);
            return result.Code == System.Net.HttpStatusCode.NotFound ? NotFound(result) : Ok(result);
        }

        /// <summary>
        /// Deletes a task by ID
        /// </summary>
        [HttpDelete("{taskId:int}")]
        [SwaggerOperation(Summary = "Delete a task", Description = "Deletes a schedule task by ID.")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<IActionResult> DeleteTask([FromRoute] ScheduleTaskRouteDTO route)
        {
            var success = await _scheduleTasksService.DeleteTaskAsync(route.TaskId);
            // A false result from the service becomes 404 with a fixed message, and true becomes
            // 204 with no body.
            return !success ? NotFound(new { message = "Task not found." }) : NoContent();
        }

        /// <summary>
        /// Triggers a task run
        /// </summary>
        [HttpPost("{taskId:int}/run")]
        [SwaggerOperation(Summary = "Run a task manually", Description = "Triggers a schedule task to run.")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        public async Task<IActionResult> RunTask([FromRoute] ScheduleTaskRouteDTO route)
        {
            var success = await _scheduleTasksService.RunTaskAsync(route.TaskId);
            // For example, a POST to admin/schedules/3/Tasks/7/run that the service accepts
            // answers 200 with the message "Task 7 triggered successfully for Schedule 3", while a
            // false result answers 404 with success false.
            return !success
                ? NotFound(new { success = false, message = $"Task {route.TaskId} not found (or cannot be triggered)." })
                : Ok(new { success = true, message = $"Task {route.TaskId} triggered successfully for Schedule {route.ScheduleId}" });
        }
    }
}
