namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// A schedule in the schedule list.
/// </summary>
public class ScheduleListItemDTO : ScheduleCreateRequestDTO
{
    public int Id { get; set; }

    public DateTime? RunRequestedAt { get; set; }

    public DateTime? LastRunAt { get; set; }
}
