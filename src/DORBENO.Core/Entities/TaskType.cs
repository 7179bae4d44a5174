namespace DORBENO.Core.Entities;

/// <summary>
/// A schedule task type (lookup).
/// </summary>
public class TaskType
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}
