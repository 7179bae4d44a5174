namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// A task of a schedule.
/// </summary>
public class ScheduleTaskDTO : ScheduleTaskRequestDTO
{
    public int Id { get; set; }

    public int ScheduleId { get; set; }

    public DateTime? RunRequestedAt { get; set; }

    public DateTime? LastRunAt { get; set; }
}
