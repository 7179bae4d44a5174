namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// The new fields of an existing schedule.
/// </summary>
public class ScheduleUpdateRequestDTO : ScheduleCreateRequestDTO
{
}
