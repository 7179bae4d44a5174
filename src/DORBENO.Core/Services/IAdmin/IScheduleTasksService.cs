using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

/// <summary>
/// Manages the tasks of schedules and requests their runs from the scheduler service.
/// </summary>
public interface IScheduleTasksService
{
    /// <summary>
    /// Lists a schedule's tasks; <c>NotFound</c> when the schedule is unknown.
    /// </summary>
    Task<Response<List<ScheduleTaskDTO>>> GetTasksAsync(int scheduleId);

    /// <summary>
    /// Returns a task; <c>NotFound</c> when unknown.
    /// </summary>
    Task<Response<ScheduleTaskDTO>> GetTaskAsync(int taskId);

    /// <summary>
    /// Adds a task to a schedule; <c>NotFound</c> when the schedule is unknown, <c>BadRequest</c> for an
    /// unknown task type, action type or server.
    /// </summary>
    Task<Response<ScheduleTaskDTO>> CreateTaskAsync(int scheduleId, ScheduleTaskRequestDTO request);

    /// <summary>
    /// Changes a task; <c>NotFound</c> when unknown, <c>BadRequest</c> for an unknown task type, action
    /// type or server.
    /// </summary>
    Task<Response<ScheduleTaskDTO>> UpdateTaskAsync(int taskId, ScheduleTaskRequestDTO request);

    /// <summary>
    /// Deletes a task; false when unknown.
    /// </summary>
    Task<bool> DeleteTaskAsync(int taskId);

    /// <summary>
    /// Records a run request for the scheduler service; false when the task is unknown or disabled.
    /// </summary>
    Task<bool> RunTaskAsync(int taskId);

    /// <summary>
    /// Lists the task types.
    /// </summary>
    Task<List<ScheduleLookupDTO>> GetTaskTypesAsync();

    /// <summary>
    /// Lists the task action types.
    /// </summary>
    Task<List<ScheduleLookupDTO>> GetTaskActionTypesAsync();
}
