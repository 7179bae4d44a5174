namespace DORBENO.Core.Entities;

/// <summary>
/// A queue of a process; new work items start in the queue with the lowest Order.
/// </summary>
public class Queue
{
    public int Id { get; set; }

    public int ProcessId { get; set; }

    public string Name { get; set; } = string.Empty;

    public int Order { get; set; }
}
