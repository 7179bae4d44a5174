/*
 * Keeps schedules in the database: it lists them, reads one with its tasks, creates, updates and
 * deletes them, switches their status, flags run requests and reads schedule types. Create and
 * update share SaveAsync, which rejects an unknown schedule type with BadRequest before copying
 * the request onto the entity. UpdateScheduleAsync passes a ScheduleUpdateRequestDTO there, so
 * that type has to convert to ScheduleCreateRequestDTO. Reading and updating load the schedule
 * through FindAsync, which brings its tasks along. Delete, status and run requests change rows
 * with a single database statement and return false when no schedule matched.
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
/// Stores schedules; the scheduler service (another program) runs them and picks up run requests.
/// </summary>
public class SchedulesService(DorbenoDbContext context, ILogger<SchedulesService> logger) : ISchedulesService
{
    /// <inheritdoc />
    public async Task<Response<List<ScheduleListItemDTO>>> GetSchedulesAsync() =>
        Response<List<ScheduleListItemDTO>>.Ok(
            await context.Schedules.OrderBy(s => s.Id).ProjectToType<ScheduleListItemDTO>().ToListAsync());

    /// <inheritdoc />
    public async Task<Response<ScheduleDetailsDTO>> GetScheduleDetailsAsync(int scheduleId)
    {
        // Loads the schedule together with its tasks so the details DTO can list them; a null
        // result gives NotFound.
        var schedule = await FindAsync(scheduleId);
        return schedule == null ? NotFound(scheduleId) : Response<ScheduleDetailsDTO>.Ok(schedule.Adapt<ScheduleDetailsDTO>());
    }

    /// <inheritdoc />
    public Task<Response<ScheduleDetailsDTO>> CreateScheduleAsync(ScheduleCreateRequestDTO request) =>
        SaveAsync(new Schedule(), request);

    /// <inheritdoc />
    public async Task<Response<ScheduleDetailsDTO>> UpdateScheduleAsync(int scheduleId, ScheduleUpdateRequestDTO request)
    {
        // The schedule is loaded and tracked with its tasks, so SaveAsync only has to copy the
        // request and save.
        var schedule = await FindAsync(scheduleId);
        return schedule == null ? NotFound(scheduleId) : await SaveAsync(schedule, request);
    }

    /// <inheritdoc />
    public async Task<bool> DeleteScheduleAsync(int scheduleId)
    {
        // The database cascades the delete to the schedule's tasks.
        var deleted = await context.Schedules.Where(s => s.Id == scheduleId).ExecuteDeleteAsync() > 0;
        // Only an actual delete is logged; an unknown id returns false without a log line.
        if (deleted)
            logger.LogInformation("Schedule {ScheduleId} deleted", scheduleId);
        return deleted;
    }

    /// <inheritdoc />
    public async Task<bool> UpdateStatusAsync(int scheduleId, bool enabled, int statusId) =>
        await context.Schedules.Where(s => s.Id == scheduleId)
            .ExecuteUpdateAsync(s => s.SetProperty(x => x.Enabled, enabled).SetProperty(x => x.StatusId, statusId)) > 0;

    /// <inheritdoc />
    public async Task<bool> RunScheduleAsync(int scheduleId)
    {
        // Captured once so the stored time comes from this process's clock and is sent as a
        // parameter.
        var now = DateTime.UtcNow;
        // Only an enabled schedule takes the run request; a disabled schedule and an unknown id
        // both return false.
        var requested = await context.Schedules.Where(s => s.Id == scheduleId && s.Enabled)
            .ExecuteUpdateAsync(s => s.SetProperty(x => x.RunRequestedAt, now)) > 0;
        if (requested)
            logger.LogInformation("Run of schedule {ScheduleId} requested", scheduleId);
        return requested;
    }

    /// <inheritdoc />
    public Task<List<ScheduleLookupDTO>> ListScheduleTypesAsync() =>
        context.ScheduleTypes.OrderBy(t => t.Id).ProjectToType<ScheduleLookupDTO>().ToListAsync();

    /// <inheritdoc />
    public Task<ScheduleLookupDTO?> GetScheduleTypeByIdAsync(int scheduleTypeId) =>
        context.ScheduleTypes.Where(t => t.Id == scheduleTypeId).ProjectToType<ScheduleLookupDTO>().FirstOrDefaultAsync();

    /// <summary>
    /// Tasks are included sorted by Order alone, so tasks sharing an Order value have no fixed
    /// order among themselves.
    /// </summary>
    private Task<Schedule?> FindAsync(int scheduleId) =>
        context.Schedules.Include(s => s.Tasks.OrderBy(t => t.Order)).FirstOrDefaultAsync(s => s.Id == scheduleId);

    /// <summary>
    /// Copies the request onto the schedule and stores it, unless the schedule type is unknown.
    /// </summary>
    private async Task<Response<ScheduleDetailsDTO>> SaveAsync(Schedule schedule, ScheduleCreateRequestDTO request)
    {
        // The schedule type is the only reference checked. An unknown one returns BadRequest
        // before anything is copied, so a tracked schedule stays unchanged.
        if (!await context.ScheduleTypes.AnyAsync(t => t.Id == request.ScheduleTypeId))
            return Response<ScheduleDetailsDTO>.Fail(HttpStatusCode.BadRequest, $"Schedule type {request.ScheduleTypeId} not found.");

        request.Adapt(schedule);
        // Id 0 marks the new Schedule from CreateScheduleAsync, which must be added; a loaded
        // schedule is already tracked.
        if (schedule.Id == 0)
            context.Schedules.Add(schedule);
        await context.SaveChangesAsync();
        // Logged after the save, when a new schedule has its generated Id.
        logger.LogInformation("Schedule {ScheduleId} saved", schedule.Id);
        return Response<ScheduleDetailsDTO>.Ok(schedule.Adapt<ScheduleDetailsDTO>());
    }

    private static Response<ScheduleDetailsDTO> NotFound(int scheduleId) =>
        Response<ScheduleDetailsDTO>.Fail(HttpStatusCode.NotFound, $"Schedule {scheduleId} not found.");
}
