namespace DORBENO.Core.Entities;

/// <summary>
/// A schedule task action type (lookup).
/// </summary>
public class TaskActionType
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;
}
