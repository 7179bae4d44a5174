namespace DORBENO.Core.Enums;

/// <summary>
/// The priority of a notification.
/// </summary>
public enum NotificationPriorityEnums
{
    Low,
    Normal,
    High,
    Urgent
}
