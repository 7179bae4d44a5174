/*
 * Holds just the fields a notification needs as a list entry. The full message and the other
 * details are added by the derived item view model.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Api.ViewModels.Forms;

/// <summary>
/// A notification as shown in a list.
/// </summary>
public class NotificationListViewModel
{
    public int Id { get; set; }

    public NotificationTypeEnums NotificationType { get; set; }

    public NotificationPriorityEnums Priority { get; set; }

    public string Title { get; set; } = string.Empty;

    public string? ShortMessage { get; set; }

    public string? ResourceType { get; set; }

    public int? ResourceId { get; set; }

    public bool IsRead { get; set; }

    public DateTime CreatedAt { get; set; }
}
