namespace DORBENO.Core.DTO.IAdmin.Schedules;

/// <summary>
/// A schedule type, task type or task action type.
/// </summary>
public class ScheduleLookupDTO
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}
