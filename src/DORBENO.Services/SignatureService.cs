/*
 * Signs, in one save, those requested work items that the user may sign. An item counts when it
 * lies in a queue where the user's groups hold Sign and is unlocked or locked by the user. Each
 * signed item gets a Signature and a "Signed" tracking record. Every other requested id, including
 * unknown ones, is returned as not signed.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.Services.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Signs work items for users who hold the Sign right on their queues.
/// </summary>
public class SignatureService(DorbenoDbContext context, RightsHelper rightsHelper, ILogger<SignatureService> logger) : ISignatureService
{
    /// <inheritdoc />
    public async Task<CodeResponse<SignatureResponseDTO>> SignWorkItemList(SignWorkitemListRequest request, string userName)
    {
        // Duplicates are dropped, so an id is signed once and listed once in the result.
        var ids = request.WorkItemReferenceIds.Distinct().ToList();
        var signQueueIds = await rightsHelper.GetQueueIdsWithRightAsync(userName, ATRightAllowRight.Sign);
        var signable = await context.WorkItems
            .Where(w => ids.Contains(w.Id) && signQueueIds.Contains(w.QueueId) && (w.LockedBy == null || w.LockedBy == userName))
            .Select(w => w.Id).ToListAsync();

        // For example, ids 1, 2, 2 and 3, with 2 locked by another user, sign 1 and 3 with this
        // single timestamp and report 2 as not signed.
        var now = DateTime.UtcNow;
        foreach (var id in signable)
        {
            context.Signatures.Add(new Signature { WorkItemId = id, UserName = userName, SignedAt = now });
            context.AddTrackingRecord(id, userName, "Signed");
        }
        await context.SaveChangesAsync();
        logger.LogInformation("User {UserName} signed work items {Ids}", userName, string.Join(",", signable));
        return CodeResponse<SignatureResponseDTO>.Ok(new SignatureResponseDTO
        {
            SignedWorkItemIds = signable, NotSignedWorkItemIds = ids.Except(signable).ToList()
        });
    }
}
