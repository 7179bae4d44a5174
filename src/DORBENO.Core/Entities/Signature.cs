namespace DORBENO.Core.Entities;

/// <summary>
/// A user's signature of a work item.
/// </summary>
public class Signature
{
    public int Id { get; set; }

    public int WorkItemId { get; set; }

    public string UserName { get; set; } = string.Empty;

    public DateTime SignedAt { get; set; }
}
