/*
 * Keeps the tasks of a schedule in the database: it lists, reads, creates, updates and deletes
 * them, flags a run request, and lists the task type and action type lookups. Create and update
 * both go through SaveAsync. SaveAsync checks the referenced task type, action type and server,
 * then copies the request onto an entity and saves it. Delete and run requests use
 * ExecuteDeleteAsync and ExecuteUpdateAsync, which send one statement to the database without
 * loading the task, and return false when no row matched. Listing checks that the schedule exists
 * first, so an empty list means a schedule without tasks, not an unknown one. Tasks are sorted by
 * Order, with Id breaking ties.
 */
using System.Net;
using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Entities;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services.Admin;

/// <summary>
/// Stores the tasks of schedules; the scheduler service (another program) runs them and picks up
/// run requests.
/// </summary>
public class ScheduleTasksService(DorbenoDbContext context, ILogger<ScheduleTasksService> logger) : IScheduleTasksService
{
    /// <inheritdoc />
    public async Task<Response<List<ScheduleTaskDTO>>> GetTasksAsync(int scheduleId) =>
        await context.Schedules.AnyAsync(s => s.Id == scheduleId)
            ? Response<List<ScheduleTaskDTO>>.Ok(await context.ScheduleTasks.Where(t => t.ScheduleId == scheduleId)
                .OrderBy(t => t.Order).ThenBy(t => t.Id).ProjectToType<ScheduleTaskDTO>().ToListAsync())
            : Response<List<ScheduleTaskDTO>>.Fail(HttpStatusCode.NotFound, $"Schedule {scheduleId} not found.");

    /// <inheritdoc />
    public async Task<Response<ScheduleTaskDTO>> GetTaskAsync(int taskId)
    {
        // FindAsync looks the task up by primary key and can return an instance the context
        // already tracks without querying again.
        var task = await context.ScheduleTasks.FindAsync(taskId);
        return task == null ? NotFound($"Task {taskId} not found.") : Response<ScheduleTaskDTO>.Ok(task.Adapt<ScheduleTaskDTO>());
    }

    /// <inheritdoc />
    public async Task<Response<ScheduleTaskDTO>> CreateTaskAsync(int scheduleId, ScheduleTaskRequestDTO request) =>
        await context.Schedules.AnyAsync(s => s.Id == scheduleId)
            ? await SaveAsync(new ScheduleTask { ScheduleId = scheduleId }, request)
            : NotFound($"Schedule {scheduleId} not found.");

    /// <inheritdoc />
    public async Task<Response<ScheduleTaskDTO>> UpdateTaskAsync(int taskId, ScheduleTaskRequestDTO request)
    {
        var task = await context.ScheduleTasks.FindAsync(taskId);
        return task == null ? NotFound($"Task {taskId} not found.") : await SaveAsync(task, request);
    }

    /// <inheritdoc />
    public async Task<bool> DeleteTaskAsync(int taskId) =>
        await context.ScheduleTasks.Where(t => t.Id == taskId).ExecuteDeleteAsync() > 0;

    /// <inheritdoc />
    public async Task<bool> RunTaskAsync(int taskId)
    {
        // Capturing the time in a local sends it as a parameter, so the stored time comes from
        // this process's clock rather than being translated into the query.
        var now = DateTime.UtcNow;
        // Only an enabled task is flagged, so a disabled task and a missing one both match no row
        // and return false. Setting RunRequestedAt is the whole request: nothing runs here, and
        // the update is stored at once without SaveChangesAsync.
        var requested = await context.ScheduleTasks.Where(t => t.Id == taskId && t.Enabled)
            .ExecuteUpdateAsync(s => s.SetProperty(x => x.RunRequestedAt, now)) > 0;
        if (requested)
            logger.LogInformation("Run of task {TaskId} requested", taskId);
        return requested;
    }

    /// <inheritdoc />
    public Task<List<ScheduleLookupDTO>> GetTaskTypesAsync() =>
        context.TaskTypes.OrderBy(t => t.Id).ProjectToType<ScheduleLookupDTO>().ToListAsync();

    /// <inheritdoc />
    public Task<List<ScheduleLookupDTO>> GetTaskActionTypesAsync() =>
        context.TaskActionTypes.OrderBy(t => t.Id).ProjectToType<ScheduleLookupDTO>().ToListAsync();

    /// <summary>
    /// Copies the request onto the task and stores it, unless its task type, action type or server is unknown.
    /// </summary>
    private async Task<Response<ScheduleTaskDTO>> SaveAsync(ScheduleTask task, ScheduleTaskRequestDTO request)
    {
        // The checks run in order and stop at the first failure, so a request with an unknown task
        // type and an unknown server reports only the task type. A null host name skips the server
        // check entirely.
        var error = !await context.TaskTypes.AnyAsync(t => t.Id == request.TaskTypeId) ? $"Task type {request.TaskTypeId} not found."
            : !await context.TaskActionTypes.AnyAsync(t => t.Id == request.TaskActionTypeId) ? $"Task action type {request.TaskActionTypeId} not found."
            : request.ServerHostName != null && !await context.Servers.AnyAsync(s => s.HostName == request.ServerHostName)
                ? $"Server {request.ServerHostName} not found." : null;
        if (error != null)
            return Response<ScheduleTaskDTO>.Fail(HttpStatusCode.BadRequest, error);

        // Copies the request's values onto the entity; for an update it is already tracked, so
        // SaveChangesAsync writes the changed columns.
        request.Adapt(task);
        // A new entity from CreateTaskAsync still has Id 0 and must be added to the context; an
        // updated one is tracked since FindAsync.
        if (task.Id == 0)
            context.ScheduleTasks.Add(task);
        // After the save a new task carries its generated Id, which the log line and the returned
        // DTO use.
        await context.SaveChangesAsync();
        logger.LogInformation("Task {TaskId} of schedule {ScheduleId} saved", task.Id, task.ScheduleId);
        return Response<ScheduleTaskDTO>.Ok(task.Adapt<ScheduleTaskDTO>());
    }

    private static Response<ScheduleTaskDTO> NotFound(string message) => Response<ScheduleTaskDTO>.Fail(HttpStatusCode.NotFound, message);
}
