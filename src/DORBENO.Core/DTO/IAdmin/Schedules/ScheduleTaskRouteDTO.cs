namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// The schedule and task ids of a task route.
/// </summary>
public class ScheduleTaskRouteDTO : ScheduleRouteDTO
{
    public int TaskId { get; set; }
}
