namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// The schedule id of a schedule route.
/// </summary>
public class ScheduleRouteDTO
{
    public int ScheduleId { get; set; }
}
