using Microsoft.EntityFrameworkCore;

namespace DORBENO.Services.Helpers;

/// <summary>
/// Copies and removes the documents of work items for the work-item service; the caller saves the
/// changes, inside its own transaction.
/// </summary>
internal static class WorkItemDocumentsHelper
{
    /// <summary>
    /// Adds copies of the source work item's documents that are not deleted, with their field values,
    /// to the (already saved) target work item.
    /// </summary>
    internal static async Task CopyDocumentsAsync(DorbenoDbContext context, int sourceWorkItemId, int targetWorkItemId)
    {
        var documents = await context.Documents.AsNoTracking().Include(d => d.FieldValues)
            .Where(d => d.WorkItemId == sourceWorkItemId && !d.IsDeleted).ToListAsync();
        foreach (var document in documents)
        {
            // Untracked copies with their keys cleared are inserted as new rows.
            document.Id = 0;
            document.WorkItemId = targetWorkItemId;
            document.FieldValues.ForEach(v => v.Id = v.DocumentId = 0);
        }

        context.Documents.AddRange(documents);
    }

    /// <summary>
    /// Removes every document of the given work items, deleted ones included, with their field values.
    /// </summary>
    internal static async Task RemoveDocumentsAsync(DorbenoDbContext context, IReadOnlyCollection<int> workItemIds) =>
        context.Documents.RemoveRange(await context.Documents.Include(d => d.FieldValues)
            .Where(d => workItemIds.Contains(d.WorkItemId)).ToListAsync());
}
