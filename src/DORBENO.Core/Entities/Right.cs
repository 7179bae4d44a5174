using DORBENO.Core.Enums;

namespace DORBENO.Core.Entities;

/// <summary>
/// One allowed right of a directory group on a process or on a queue.
/// </summary>
public class Right
{
    public int Id { get; set; }

    public Guid GroupGuid { get; set; }

    public int? ProcessId { get; set; }

    public int? QueueId { get; set; }

    public ATRightAllowRight AllowRight { get; set; }
}
