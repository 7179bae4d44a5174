namespace DORBENO.Core.Entities;

/// <summary>
/// A task of a schedule, run by the scheduler service on a server.
/// </summary>
public class ScheduleTask
{
    public int Id { get; set; }

    public int ScheduleId { get; set; }

    public string Name { get; set; } = string.Empty;

    public int TaskTypeId { get; set; }

    public int TaskActionTypeId { get; set; }

    public string? Parameters { get; set; }

    public int Order { get; set; }

    public bool Enabled { get; set; }

    public string? ServerHostName { get; set; }

    public DateTime? RunRequestedAt { get; set; }

    public DateTime? LastRunAt { get; set; }
}
