namespace DORBENO.Core.Enums;

/// <summary>
/// How a connection between queues is taken: by a user's button or automatically.
/// </summary>
public enum ATConnectionType
{
    Manual,
    Automatic
}
