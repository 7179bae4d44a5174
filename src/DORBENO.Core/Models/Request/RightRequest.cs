using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

/// <summary>
/// The rights a directory group is to hold on a process or a queue (exactly one of the two ids is given).
/// </summary>
public class RightRequest
{
    public Guid GroupGuid { get; set; }

    public int? ProcessId { get; set; }

    public int? QueueId { get; set; }

    public List<ATRightAllowRight> Rights { get; set; } = new();
}
