using DORBENO.Core.DTO.IAdmin.Schedules;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

/// <summary>
/// Manages schedules and requests their runs from the scheduler service.
/// </summary>
public interface ISchedulesService
{
    /// <summary>
    /// Lists all schedules.
    /// </summary>
    Task<Response<List<ScheduleListItemDTO>>> GetSchedulesAsync();

    /// <summary>
    /// Returns a schedule with its tasks; <c>NotFound</c> when unknown.
    /// </summary>
    Task<Response<ScheduleDetailsDTO>> GetScheduleDetailsAsync(int scheduleId);

    /// <summary>
    /// Creates a schedule; <c>BadRequest</c> for an unknown schedule type.
    /// </summary>
    Task<Response<ScheduleDetailsDTO>> CreateScheduleAsync(ScheduleCreateRequestDTO request);

    /// <summary>
    /// Changes a schedule; <c>NotFound</c> when unknown, <c>BadRequest</c> for an unknown schedule type.
    /// </summary>
    Task<Response<ScheduleDetailsDTO>> UpdateScheduleAsync(int scheduleId, ScheduleUpdateRequestDTO request);

    /// <summary>
    /// Deletes a schedule with its tasks; false when unknown.
    /// </summary>
    Task<bool> DeleteScheduleAsync(int scheduleId);

    /// <summary>
    /// Stores the enabled flag and status of a schedule; false when unknown.
    /// </summary>
    Task<bool> UpdateStatusAsync(int scheduleId, bool enabled, int statusId);

    /// <summary>
    /// Records a run request for the scheduler service; false when the schedule is unknown or disabled.
    /// </summary>
    Task<bool> RunScheduleAsync(int scheduleId);

    /// <summary>
    /// Lists the schedule types.
    /// </summary>
    Task<List<ScheduleLookupDTO>> ListScheduleTypesAsync();

    /// <summary>
    /// Returns a schedule type, or null when unknown.
    /// </summary>
    Task<ScheduleLookupDTO?> GetScheduleTypeByIdAsync(int scheduleTypeId);
}
