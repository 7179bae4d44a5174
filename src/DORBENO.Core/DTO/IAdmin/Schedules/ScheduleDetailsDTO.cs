namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// A schedule with its tasks.
/// </summary>
public class ScheduleDetailsDTO : ScheduleListItemDTO
{
    public List<ScheduleTaskDTO> Tasks { get; set; } = new();
}
