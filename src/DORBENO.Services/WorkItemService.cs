/*
 * Lists, creates, clones, forwards, locks, renames and deletes work items. Access is decided
 * through RightsHelper. Lists need View on the queue, create and clone need Create on the process,
 * and forward needs Forward on the item's current queue. A lock is the pair LockedBy and LockedAt,
 * and an item locked by someone else cannot be locked or forwarded. Create, clone and forward
 * stage a tracking record in the same context, which the next SaveChanges writes. Most failures
 * come back as a CodeResponse or Response with a code. IsLockedForUserByWorkItemReferenceId
 * instead throws NotFoundException.
 */
using System.Net;
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.Services.Helpers;
using Mapster;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Lists, creates, moves, locks, renames and deletes work items.
/// </summary>
public class WorkItemService(
    DorbenoDbContext context,
    RightsHelper rightsHelper,
    INotificationService notificationService,
    ILogger<WorkItemService> logger) : IWorkItemService
{
    /// <inheritdoc />
    public async Task<CodeResponse<List<WorkItemListItemDTO>>> ListWorkItems(WorkItemByQueueRequest request)
    {
        // View is checked on this exact queue, so holding View on another queue of the same
        // process does not help.
        if (!await rightsHelper.HasQueueRightAsync(request.UserName, request.QueueId, ATRightAllowRight.View))
            return CodeResponse<List<WorkItemListItemDTO>>.Fail(ResponseCode.Unauthorized, $"No View right on queue {request.QueueId}.");

        // ProjectToType maps inside the query, so only the DTO's columns are read, in ascending id
        // order.
        return CodeResponse<List<WorkItemListItemDTO>>.Ok(await context.WorkItems
            .Where(w => w.QueueId == request.QueueId).OrderBy(w => w.Id)
            .ProjectToType<WorkItemListItemDTO>().ToListAsync());
    }

    /// <inheritdoc />
    public async Task<CodeResponse<List<WorkItemInboxListItemDto>>> ListWorkItems(BaseRequest request)
    {
        var queueIds = await rightsHelper.GetQueueIdsWithRightAsync(request.UserName, ATRightAllowRight.View);
        // The inner joins fetch queue and process names, and drop any work item whose queue or
        // process row is missing.
        var rows = await (from w in context.WorkItems
                          join q in context.Queues on w.QueueId equals q.Id
                          join p in context.Processes on w.ProcessId equals p.Id
                          where queueIds.Contains(w.QueueId)
                          orderby w.Id
                          select new { w, QueueName = q.Name, ProcessName = p.Name }).ToListAsync();
        // The entity is mapped first, and the names from the joined rows are then filled in.
        return CodeResponse<List<WorkItemInboxListItemDto>>.Ok(rows.Select(r =>
        {
            var item = r.w.Adapt<WorkItemInboxListItemDto>();
            item.QueueName = r.QueueName;
            item.ProcessName = r.ProcessName;
            return item;
        }).ToList());
    }

    /// <inheritdoc />
    public async Task<CodeResponse<WorkItemListItemDTO>> CreateWorkItemAsync(CreateWorkItemRequest request, string userName)
    {
        if (!await rightsHelper.HasProcessRightAsync(userName, request.ProcessId, ATRightAllowRight.Create))
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.Unauthorized, $"No Create right on process {request.ProcessId}.");

        // The queue with the lowest Order is where new items enter. For example, queues with Order
        // 2 and 1 place the item in the Order 1 queue.
        var firstQueue = await context.Queues.Where(q => q.ProcessId == request.ProcessId).OrderBy(q => q.Order).FirstOrDefaultAsync();
        if (firstQueue == null)
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.BadRequest, $"Process {request.ProcessId} has no queue.");

        // Writes the item and a "Created" tracking record without details.
        var workItem = await AddWorkItemAsync(request.Name, request.ProcessId, firstQueue.Id, userName, "Created", null);
        logger.LogInformation("Work item {WorkItemId} created by {UserName}", workItem.Id, userName);
        return CodeResponse<WorkItemListItemDTO>.Ok(workItem.Adapt<WorkItemListItemDTO>());
    }

    /// <inheritdoc />
    public async Task<CodeResponse<WorkItemListItemDTO>> CloneWorkItemAsync(CloneWorkItemRequest request, string userName)
    {
        var source = await context.WorkItems.FindAsync(request.WorkItemReferenceId);
        if (source == null)
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.NotFound, $"Work item {request.WorkItemReferenceId} not found.");
        // The Create right is checked on the source's process, because the copy lands in that
        // process.
        if (!await rightsHelper.HasProcessRightAsync(userName, source.ProcessId, ATRightAllowRight.Create))
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.Unauthorized, $"No Create right on process {source.ProcessId}.");

        // The copy keeps the source's name and current queue, and its tracking detail names the
        // source id.
        var copy = await AddWorkItemAsync(source.Name, source.ProcessId, source.QueueId, userName, "Cloned", $"Copy of work item {source.Id}");
        // Documents are only staged here, and the next line saves them.
        await CopyDocumentsAsync(source.Id, copy.Id);
        await context.SaveChangesAsync();
        logger.LogInformation("Work item {WorkItemId} cloned to {CopyId} by {UserName}", source.Id, copy.Id, userName);
        return CodeResponse<WorkItemListItemDTO>.Ok(copy.Adapt<WorkItemListItemDTO>());
    }

    /// <inheritdoc />
    public async Task<CodeResponse<WorkItemListItemDTO>> ForwardWorkItemAsync(ForwardWorkItemRequest request, string userName)
    {
        var workItem = await context.WorkItems.FindAsync(request.WorkItemReferenceId);
        if (workItem == null)
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.NotFound, $"Work item {request.WorkItemReferenceId} not found.");
        // The Forward right is checked on the item's current queue before the connection is
        // examined.
        if (!await rightsHelper.HasQueueRightAsync(userName, workItem.QueueId, ATRightAllowRight.Forward))
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.Unauthorized, $"No Forward right on queue {workItem.QueueId}.");

        var connection = await context.Connections.FindAsync(request.ConnectionId);
        // A connection is accepted only when it starts from the item's current queue; a missing
        // connection gives the same BadRequest.
        if (connection == null || connection.SourceQueueId != workItem.QueueId)
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.BadRequest, $"Connection {request.ConnectionId} does not leave queue {workItem.QueueId}.");
        if (IsLockedByOther(workItem, userName))
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.ResourceConflict, $"Work item {workItem.Id} is locked by {workItem.LockedBy}.");

        // The record is staged before QueueId changes, so its detail shows the old queue and the
        // target queue.
        context.AddTrackingRecord(workItem.Id, userName, "Forwarded",
            $"{connection.Name}: queue {workItem.QueueId} to queue {connection.TargetQueueId}");
        workItem.QueueId = connection.TargetQueueId;
        // Forwarding releases any lock, so the item arrives in the target queue unlocked.
        workItem.LockedBy = null;
        workItem.LockedAt = null;
        await context.SaveChangesAsync();
        return CodeResponse<WorkItemListItemDTO>.Ok(workItem.Adapt<WorkItemListItemDTO>());
    }

    /// <inheritdoc />
    public async Task<CodeResponse<string>> LockWorkItemAsync(int workItemReferenceId, string userName)
    {
        var workItem = await context.WorkItems.FindAsync(workItemReferenceId);
        if (workItem == null)
            return CodeResponse<string>.Fail(ResponseCode.NotFound, $"Work item {workItemReferenceId} not found.");
        // A lock the user already holds passes this check, and LockedAt is then refreshed to now.
        if (IsLockedByOther(workItem, userName))
            return CodeResponse<string>.Fail(ResponseCode.ResourceConflict, $"Work item {workItemReferenceId} is locked by {workItem.LockedBy}.");

        workItem.LockedBy = userName;
        workItem.LockedAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
        return CodeResponse<string>.Ok($"Work item {workItemReferenceId} locked by {userName}.");
    }

    /// <inheritdoc />
    public async Task<CodeResponse<string>> UnlockWorkItemAsync(int workItemReferenceId)
    {
        var workItem = await context.WorkItems.FindAsync(workItemReferenceId);
        // A missing id and an unlocked item both take this branch, since workItem?.LockedBy is
        // null in either case.
        if (workItem?.LockedBy == null)
            return CodeResponse<string>.Fail(ResponseCode.BadRequest, $"Work item {workItemReferenceId} is not locked.");

        workItem.LockedBy = null;
        workItem.LockedAt = null;
        await context.SaveChangesAsync();
        return CodeResponse<string>.Ok($"Work item {workItemReferenceId} unlocked.");
    }

    /// <inheritdoc />
    public async Task<bool> IsLockedForUserByWorkItemReferenceId(int workItemReferenceId, string userName)
    {
        // Unlike the other lookups, a missing item throws instead of returning a failed response.
        var workItem = await context.WorkItems.FindAsync(workItemReferenceId)
            ?? throw new NotFoundException($"Work item {workItemReferenceId} not found.");
        // True only when someone other than userName holds the lock.
        return IsLockedByOther(workItem, userName);
    }

    /// <inheritdoc />
    public async Task<CodeResponse<WorkItemListItemDTO>> RenameWorkItemAsync(string newName, int workItemReferenceId)
    {
        var workItem = await context.WorkItems.FindAsync(workItemReferenceId);
        if (workItem == null)
            return CodeResponse<WorkItemListItemDTO>.Fail(ResponseCode.NotFound, $"Work item {workItemReferenceId} not found.");

        // Only the name changes, and no tracking record is written for it.
        workItem.Name = newName;
        await context.SaveChangesAsync();
        return CodeResponse<WorkItemListItemDTO>.Ok(workItem.Adapt<WorkItemListItemDTO>());
    }

    /// <inheritdoc />
    public async Task<Response<string>> DeleteWorkItemsAsync(List<int> workItemIds, CancellationToken ct)
    {
        // For example, ids 1, 2 and 9 where 9 is missing fail with "9", and nothing is deleted.
        var ids = workItemIds.Distinct().ToList();
        // Until CommitAsync runs, disposing the transaction on an early return rolls back whatever
        // the statements below have done.
        await using var transaction = await context.Database.BeginTransactionAsync(ct);
        var found = await context.WorkItems.Where(w => ids.Contains(w.Id)).Select(w => w.Id).ToListAsync(ct);
        var missing = ids.Except(found).ToList();
        if (missing.Count > 0)
            return Response<string>.Fail(HttpStatusCode.BadRequest, $"Work items not found: {string.Join(",", missing)}.");

        // The rows that belong to a work item go with it.
        await context.TrackingRecords.Where(r => ids.Contains(r.WorkItemId)).ExecuteDeleteAsync(ct);
        await context.Signatures.Where(s => ids.Contains(s.WorkItemId)).ExecuteDeleteAsync(ct);
        // Field values go with their documents (cascading foreign key).
        await context.Documents.Where(d => ids.Contains(d.WorkItemId)).ExecuteDeleteAsync(ct);
        // NotificationService is given the same scoped context, so its delete runs inside this
        // transaction, although it receives no cancellation token.
        await notificationService.DeleteWorkItemNotificationsAsync(ids);
        // Deleted last, once the rows that point at these work items are gone.
        await context.WorkItems.Where(w => ids.Contains(w.Id)).ExecuteDeleteAsync(ct);
        await transaction.CommitAsync(ct);
        return Response<string>.Ok($"Deleted work items: {string.Join(",", ids)}.");
    }

    /// <summary>
    /// Adds copies of the source work item's documents that are not deleted, with their field values,
    /// to the (already saved) target work item; the caller saves them.
    /// </summary>
    private async Task CopyDocumentsAsync(int sourceWorkItemId, int targetWorkItemId)
    {
        // AsNoTracking loads documents the context does not track, which the key reset below
        // relies on. Documents flagged IsDeleted are not copied.
        var documents = await context.Documents.AsNoTracking().Include(d => d.FieldValues)
            .Where(d => d.WorkItemId == sourceWorkItemId && !d.IsDeleted).ToListAsync();
        foreach (var document in documents)
        {
            // Untracked copies with their keys cleared are inserted as new rows.
            document.Id = 0;
            document.WorkItemId = targetWorkItemId;
            // DocumentId is filled again from the new parent document when the graph is saved.
            document.FieldValues.ForEach(v => v.Id = v.DocumentId = 0);
        }

        context.Documents.AddRange(documents);
    }

    /// <summary>
    /// False for an unlocked item and for a lock held by userName itself.
    /// </summary>
    private static bool IsLockedByOther(WorkItem workItem, string userName) =>
        workItem.LockedBy != null && workItem.LockedBy != userName;

    /// <summary>
    /// Stores a new work item and its first tracking record.
    /// </summary>
    private async Task<WorkItem> AddWorkItemAsync(string name, int processId, int queueId, string userName, string action, string? details)
    {
        var workItem = new WorkItem
        {
            Name = name, ProcessId = processId, QueueId = queueId, CreatedBy = userName, CreatedAt = DateTime.UtcNow
        };
        // The first save is needed because the tracking record needs the database-generated Id,
        // and a second save then stores that record.
        context.WorkItems.Add(workItem);
        await context.SaveChangesAsync();
        context.AddTrackingRecord(workItem.Id, userName, action, details);
        await context.SaveChangesAsync();
        return workItem;
    }
}
