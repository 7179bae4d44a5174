using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Lists, creates, moves, locks, renames and deletes work items.
/// </summary>
public interface IWorkItemService
{
    /// <summary>
    /// Lists the work items of a queue on which the user holds View.
    /// </summary>
    Task<CodeResponse<List<WorkItemListItemDTO>>> ListWorkItems(WorkItemByQueueRequest request);

    /// <summary>
    /// Lists the work items of every queue the user may view, with process and queue names.
    /// </summary>
    Task<CodeResponse<List<WorkItemInboxListItemDto>>> ListWorkItems(BaseRequest request);

    /// <summary>
    /// Creates a work item in the first queue of a process (Create right on the process).
    /// </summary>
    Task<CodeResponse<WorkItemListItemDTO>> CreateWorkItemAsync(CreateWorkItemRequest request, string userName);

    /// <summary>
    /// Copies a work item into its queue (Create right on the process).
    /// </summary>
    Task<CodeResponse<WorkItemListItemDTO>> CloneWorkItemAsync(CloneWorkItemRequest request, string userName);

    /// <summary>
    /// Moves a work item along a connection out of its queue (Forward right on the queue) and clears its lock.
    /// </summary>
    Task<CodeResponse<WorkItemListItemDTO>> ForwardWorkItemAsync(ForwardWorkItemRequest request, string userName);

    /// <summary>
    /// Locks a work item for the user; the response model is empty when it could not be locked.
    /// </summary>
    Task<CodeResponse<string>> LockWorkItemAsync(int workItemReferenceId, string userName);

    /// <summary>
    /// Releases a work item's lock; the response model is empty when it was not locked.
    /// </summary>
    Task<CodeResponse<string>> UnlockWorkItemAsync(int workItemReferenceId);

    /// <summary>
    /// Tells whether another user holds the work item's lock.
    /// </summary>
    /// <exception cref="Exceptions.NotFoundException">The work item does not exist.</exception>
    Task<bool> IsLockedForUserByWorkItemReferenceId(int workItemReferenceId, string userName);

    /// <summary>
    /// Renames a work item.
    /// </summary>
    Task<CodeResponse<WorkItemListItemDTO>> RenameWorkItemAsync(string newName, int workItemReferenceId);

    /// <summary>
    /// Deletes work items with their related rows in one transaction; nothing is deleted when an id is unknown.
    /// </summary>
    Task<Response<string>> DeleteWorkItemsAsync(List<int> workItemIds, CancellationToken ct);
}
