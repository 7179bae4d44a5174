/*
 * Replaces the allowed document templates of each process and group pair named in the request. The
 * request's ProcessId and GroupId values are matched against the rows' ProcessGuid and GroupGuid.
 * Old rows are removed and new ones added for every pair. A single save at the end stores all
 * pairs together.
 */
using DORBENO.Core.Entities;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Sets which document templates directory groups may use in processes.
/// </summary>
public class ProcessDocumentTemplateRightsService(DorbenoDbContext context, ILogger<ProcessDocumentTemplateRightsService> logger)
    : IProcessDocumentTemplateRightsService
{
    /// <inheritdoc />
    public async Task UpdateProcessLimitTemplate(List<UpdateProcessDefaultTemplateRequest> request)
    {
        // Grouping by pair means items that repeat a pair replace its rows once, instead of later
        // items wiping earlier ones.
        foreach (var pair in request.GroupBy(r => (r.ProcessId, r.GroupId)))
        {
            var (processGuid, groupGuid) = pair.Key;
            context.ProcessDocumentTemplateRights.RemoveRange(await context.ProcessDocumentTemplateRights
                .Where(r => r.ProcessGuid == processGuid && r.GroupGuid == groupGuid).ToListAsync());
            // At most one default per process and group: the first item marked default.
            var defaultId = pair.FirstOrDefault(r => r.IsDefault)?.DocumentTemplateId;
            // For example, items T1, T2 marked default, and T2 again give one T1 row that is not
            // default and one T2 row that is default.
            context.ProcessDocumentTemplateRights.AddRange(pair.DistinctBy(r => r.DocumentTemplateId)
                .Select(r => new ProcessDocumentTemplateRight
                {
                    ProcessGuid = processGuid, GroupGuid = groupGuid, DocumentTemplateId = r.DocumentTemplateId,
                    IsDefault = r.DocumentTemplateId == defaultId
                }));
            logger.LogInformation("Replacing the allowed templates of process {ProcessGuid} for group {GroupGuid}", processGuid, groupGuid);
        }
        await context.SaveChangesAsync();
    }
}
