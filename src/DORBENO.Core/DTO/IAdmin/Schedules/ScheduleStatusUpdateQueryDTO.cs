namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// The new enabled flag and status of a schedule, bound from the query string.
/// </summary>
public class ScheduleStatusUpdateQueryDTO
{
    public bool Enabled { get; set; }

    public int StatusId { get; set; }
}
