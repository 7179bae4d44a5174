namespace DORBENO.Core.Entities;

/// <summary>
/// A schedule type (lookup).
/// </summary>
public class ScheduleType
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}
