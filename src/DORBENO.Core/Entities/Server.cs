namespace DORBENO.Core.Entities;

/// <summary>
/// A server on which the scheduler service runs tasks; the host name is its key.
/// </summary>
public class Server
{
    public string HostName { get; set; } = string.Empty;

    public string? Description { get; set; }

    public bool IsActive { get; set; }

    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }
}
