using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Creates, lists, reads and deletes notifications; a user reaches only those addressed to them.
/// </summary>
public interface INotificationService
{
    /// <summary>
    /// Lists the user's notifications, newest first.
    /// </summary>
    Task<CodeResponse<List<NotificationDTO>>> ListNotificationsByUserNameAsync(string userName);

    /// <summary>
    /// Counts the user's unread notifications.
    /// </summary>
    Task<CodeResponse<int>> GetUnreadCountAsync(string userName);

    /// <summary>
    /// Gets one of the user's notifications; <c>NotFound</c> when unknown or addressed to someone else.
    /// </summary>
    Task<CodeResponse<NotificationDTO>> GetNotificationAsync(int id, string userName);

    /// <summary>
    /// Lists the user's notifications about one work item, newest first.
    /// </summary>
    Task<CodeResponse<List<NotificationDTO>>> ListWorkItemNotifications(WorkItemCommentsRequest request);

    /// <summary>
    /// Creates a notification, filling the {name} placeholders of its title and message.
    /// </summary>
    /// <returns>The new notification's id.</returns>
    Task<int> CreateNotificationAsync(CreateNotificationRequest request);

    /// <summary>
    /// Marks one of the user's notifications as read; <c>NotFound</c> when unknown or someone else's.
    /// </summary>
    Task<CodeResponse<string>> MarkAsReadAsync(int id, string userName);

    /// <summary>
    /// Deletes one of the user's notifications; <c>NotFound</c> when unknown or someone else's.
    /// </summary>
    Task<CodeResponse<string>> DeleteNotificationAsync(int id, string userName);

    /// <summary>
    /// Deletes the notifications of all users about the given work items. Runs at once on the
    /// request's shared database context, inside its current transaction when one is open.
    /// </summary>
    /// <param name="workItemIds">The reference ids of the deleted work items.</param>
    /// <returns>The number of notifications deleted.</returns>
    Task<int> DeleteWorkItemNotificationsAsync(IEnumerable<int> workItemIds);
}
