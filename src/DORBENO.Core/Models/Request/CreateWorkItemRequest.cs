namespace DORBENO.Core.Models.Request;

/// <summary>
/// Creates a work item in the first queue of a process.
/// </summary>
public class CreateWorkItemRequest
{
    public int ProcessId { get; set; }

    public string Name { get; set; } = string.Empty;
}
