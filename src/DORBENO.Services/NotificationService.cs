/*
 * Stores notifications and reads them back per recipient. Every read, mark and delete by id also
 * filters on RecipientUserName, so a user reaches only notifications addressed to them. Another
 * user's notification returns the same NotFound as a missing id. On creation, the title and
 * message texts are run through the message processor with the request's values before saving.
 * Work item notifications are those whose ResourceType is "WorkItem" and whose ResourceId is the
 * work item id. This pair is how they are listed, and how they are bulk-deleted when work items
 * are deleted.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Core.Helpers;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Stores notifications and serves each user those addressed to them.
/// </summary>
public class NotificationService(
    DorbenoDbContext context,
    IMessageProcessor messageProcessor,
    ILogger<NotificationService> logger) : INotificationService
{
    /// <summary>
    /// Rows created with another ResourceType, or with a null ResourceId, are never matched by the
    /// work item list or the bulk delete.
    /// </summary>
    private const string WorkItemResource = "WorkItem";

    /// <inheritdoc />
    public Task<CodeResponse<List<NotificationDTO>>> ListNotificationsByUserNameAsync(string userName) =>
        ListAsync(context.Notifications.Where(n => n.RecipientUserName == userName));

    /// <inheritdoc />
    public async Task<CodeResponse<int>> GetUnreadCountAsync(string userName) =>
        CodeResponse<int>.Ok(await context.Notifications.CountAsync(n => n.RecipientUserName == userName && !n.IsRead));

    /// <inheritdoc />
    public async Task<CodeResponse<NotificationDTO>> GetNotificationAsync(int id, string userName)
    {
        // The lookup requires both the id and the recipient to match, so asking for someone else's
        // notification id yields NotFound.
        var notification = await FindAsync(id, userName);
        return notification == null
            ? CodeResponse<NotificationDTO>.Fail(ResponseCode.NotFound, NotFoundMessage(id))
            : CodeResponse<NotificationDTO>.Ok(notification.Adapt<NotificationDTO>());
    }

    /// <inheritdoc />
    public Task<CodeResponse<List<NotificationDTO>>> ListWorkItemNotifications(WorkItemCommentsRequest request) =>
        ListAsync(context.Notifications.Where(n => n.RecipientUserName == request.UserName
            && n.ResourceType == WorkItemResource && n.ResourceId == request.WorkItemReferenceId));

    /// <inheritdoc />
    public async Task<int> CreateNotificationAsync(CreateNotificationRequest request)
    {
        // Adapt copies the request's matching properties, and the next two lines overwrite the raw
        // Title and Message with their processed texts.
        var notification = request.Adapt<Notification>();
        notification.Title = messageProcessor.ProcessMessage(request.Title, request.Values);
        notification.Message = messageProcessor.ProcessMessage(request.Message, request.Values);
        notification.CreatedAt = DateTime.UtcNow;
        context.Notifications.Add(notification);
        // The database assigns the Id during this save, which is why the log line and the return
        // value read it afterwards.
        await context.SaveChangesAsync();
        logger.LogInformation("Notification {NotificationId} created for {RecipientUserName}", notification.Id, notification.RecipientUserName);
        return notification.Id;
    }

    /// <inheritdoc />
    public async Task<CodeResponse<string>> MarkAsReadAsync(int id, string userName)
    {
        var notification = await FindAsync(id, userName);
        if (notification == null)
        {
            return CodeResponse<string>.Fail(ResponseCode.NotFound, NotFoundMessage(id));
        }

        // A notification that is already read keeps its first ReadAt, and no save happens, yet the
        // call still reports success.
        if (!notification.IsRead)
        {
            notification.IsRead = true;
            notification.ReadAt = DateTime.UtcNow;
            await context.SaveChangesAsync();
        }
        return CodeResponse<string>.Ok($"Notification {id} marked as read.");
    }

    /// <inheritdoc />
    public async Task<CodeResponse<string>> DeleteNotificationAsync(int id, string userName)
    {
        var notification = await FindAsync(id, userName);
        if (notification == null)
        {
            return CodeResponse<string>.Fail(ResponseCode.NotFound, NotFoundMessage(id));
        }

        // Only the notification row itself is removed, and the success message repeats the id that
        // was asked for.
        context.Notifications.Remove(notification);
        await context.SaveChangesAsync();
        return CodeResponse<string>.Ok($"Notification {id} deleted.");
    }

    /// <inheritdoc />
    public Task<int> DeleteWorkItemNotificationsAsync(IEnumerable<int> workItemIds)
    {
        // The ids are copied into a list once, so the query sends a fixed set of values; an empty
        // input deletes nothing and returns 0.
        var ids = workItemIds.ToList();
        // ExecuteDeleteAsync deletes at once in the database without loading rows, bypasses the
        // change tracker and returns the number of rows removed.
        return context.Notifications
            .Where(n => n.ResourceType == WorkItemResource && n.ResourceId != null && ids.Contains(n.ResourceId.Value))
            .ExecuteDeleteAsync();
    }

    /// <summary>
    /// Lists the matching notifications, newest first.
    /// </summary>
    private async Task<CodeResponse<List<NotificationDTO>>> ListAsync(IQueryable<Notification> query) =>
        CodeResponse<List<NotificationDTO>>.Ok((await query.OrderByDescending(n => n.CreatedAt).ThenByDescending(n => n.Id)
            .ToListAsync()).Adapt<List<NotificationDTO>>());

    /// <summary>
    /// Finds the notification when it is addressed to the user.
    /// </summary>
    private Task<Notification?> FindAsync(int id, string userName) =>
        context.Notifications.FirstOrDefaultAsync(n => n.Id == id && n.RecipientUserName == userName);

    /// <summary>
    /// Shared by the get, mark and delete paths, so all three report a missing or foreign
    /// notification with the same text.
    /// </summary>
    private static string NotFoundMessage(int id) => $"Notification {id} not found.";
}
