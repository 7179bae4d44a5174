namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// The fields of a new schedule.
/// </summary>
public class ScheduleCreateRequestDTO
{
    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public int ScheduleTypeId { get; set; }

    public DateTime StartAt { get; set; }

    public bool Enabled { get; set; }

    public int StatusId { get; set; }
}
