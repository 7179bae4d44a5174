namespace DORBENO.Core.Enums;

/// <summary>
/// A right that a directory group may hold on a process or queue.
/// </summary>
public enum ATRightAllowRight
{
    View,
    Create,
    Edit,
    Delete,
    Forward,
    Sign
}
