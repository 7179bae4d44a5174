/*
 * Has the same field names and types as the Notification entity, so mapping between the two copies
 * one field at a time.
 */
using DORBENO.Core.Enums;

namespace DORBENO.Core.DTO;

/// <summary>
/// A notification addressed to the signed-in user.
/// </summary>
public class NotificationDTO
{
    public int Id { get; set; }

    /// <summary>
    /// The create request documents this value as the recipient's email.
    /// </summary>
    public string RecipientUserName { get; set; } = string.Empty;

    public NotificationTypeEnums NotificationType { get; set; }

    public NotificationPriorityEnums Priority { get; set; }

    public string Title { get; set; } = string.Empty;

    public string Message { get; set; } = string.Empty;

    public string? ShortMessage { get; set; }

    public string? ResourceType { get; set; }

    /// <summary>
    /// Nullable here, while the create request always supplies an int ResourceId.
    /// </summary>
    public int? ResourceId { get; set; }

    public string CreatedBy { get; set; } = string.Empty;

    public string? ActionUrl { get; set; }

    public string? RelatedUserName { get; set; }

    public DateTime? ExpiresAt { get; set; }

    public bool IsRead { get; set; }

    public DateTime? ReadAt { get; set; }

    public DateTime CreatedAt { get; set; }
}
