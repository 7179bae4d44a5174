using DORBENO.Core.Enums;

namespace DORBENO.Core.Entities;

/// <summary>
/// A link from one queue to another along which work items are forwarded.
/// </summary>
public class Connection
{
    public int Id { get; set; }

    public string Name { get; set; } = string.Empty;

    public int SourceQueueId { get; set; }

    public int TargetQueueId { get; set; }

    public ATConnectionType ConnectionType { get; set; }
}
