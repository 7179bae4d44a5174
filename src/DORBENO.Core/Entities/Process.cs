namespace DORBENO.Core.Entities;

/// <summary>
/// One version of a workflow process; versions of one process share its ProcessGuid.
/// </summary>
public class Process
{
    public int Id { get; set; }

    public Guid ProcessGuid { get; set; }

    public string Name { get; set; } = string.Empty;

    public int Version { get; set; }
}
