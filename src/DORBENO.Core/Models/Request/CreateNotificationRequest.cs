using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

/// <summary>
/// Creates a notification for one recipient.
/// </summary>
/// <param name="RecipientUserName">The recipient's email.</param>
/// <param name="NotificationType">The kind of notification.</param>
/// <param name="Priority">The priority.</param>
/// <param name="Title">The title; may hold {name} placeholders.</param>
/// <param name="Message">The message; may hold {name} placeholders.</param>
/// <param name="ShortMessage">A short form of the message.</param>
/// <param name="ResourceType">The kind of resource it is about, e.g. "WorkItem".</param>
/// <param name="ResourceId">The id of that resource.</param>
/// <param name="CreatedBy">Who created it.</param>
/// <param name="ActionUrl">An optional link to act on it.</param>
/// <param name="RelatedUserName">An optional user it concerns.</param>
/// <param name="ExpiresAt">An optional expiry time.</param>
/// <param name="Values">The values that fill the placeholders of title and message.</param>
public record CreateNotificationRequest(
    string RecipientUserName,
    NotificationTypeEnums NotificationType,
    NotificationPriorityEnums Priority,
    string Title,
    string Message,
    string? ShortMessage,
    string? ResourceType,
    int ResourceId,
    string CreatedBy,
    string? ActionUrl,
    string? RelatedUserName,
    DateTime? ExpiresAt,
    Dictionary<string, object>? Values);
