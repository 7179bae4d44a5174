namespace DORBENO.Core.Enums;

/// <summary>
/// The kind of a notification.
/// </summary>
public enum NotificationTypeEnums
{
    General,
    WorkItemAssigned,
    WorkItemStatusChanged,
    DocumentAdded,
    Comment
}
