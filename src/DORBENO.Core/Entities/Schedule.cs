/*
 * Holds a schedule's settings, its requested and last run times, and its tasks. The admin DTOs
 * split these into create, update, list and details shapes.
 */
namespace DORBENO.Core.Entities;

/// <summary>
/// A schedule whose tasks the scheduler service runs.
/// </summary>
public class Schedule
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public string? Description { get; set; }

    public int ScheduleTypeId { get; set; }

    public DateTime StartAt { get; set; }

    public bool Enabled { get; set; }

    public int StatusId { get; set; }

    public DateTime? RunRequestedAt { get; set; }

    public DateTime? LastRunAt { get; set; }

    public List<ScheduleTask> Tasks { get; set; } = new();
}
