namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// The fields of a new or changed schedule task.
/// </summary>
public class ScheduleTaskRequestDTO
{
    public string Name { get; set; } = string.Empty;

    public int TaskTypeId { get; set; }

    public int TaskActionTypeId { get; set; }

    public string? Parameters { get; set; }

    public int Order { get; set; }

    public bool Enabled { get; set; }

    public string? ServerHostName { get; set; }
}
