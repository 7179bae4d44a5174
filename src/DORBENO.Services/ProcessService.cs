/*
 * Answers which processes a user may view, which rights the user's directory groups hold on one
 * process, and which templates they may use there. It also sets a group's default template. Rights
 * and group ids come from RightsHelper, which resolves the user's groups in the directory and then
 * queries the Rights table. The per-process calls first check that the process exists and throw
 * NotFoundException when it does not.
 */
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;
using DORBENO.Core.Services;
using DORBENO.Services.Helpers;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace DORBENO.Services;

/// <summary>
/// Lists processes and the user's rights and templates in them.
/// </summary>
public class ProcessService(DorbenoDbContext context, RightsHelper rightsHelper, ILogger<ProcessService> logger) : IProcessService
{
    /// <inheritdoc />
    public async Task<List<ProcessListItemDTO>> ListProcesses(ListProcessRequest request)
    {
        // Only processes where at least one of the user's groups holds View are listed; a user
        // without such rights gets an empty list.
        var ids = await rightsHelper.GetProcessIdsWithRightAsync(request.UserName, ATRightAllowRight.View);
        var processes = await context.Processes.Where(p => ids.Contains(p.Id)).OrderBy(p => p.Name)
            .Select(p => new ProcessListItemDTO(p.Id, p.ProcessGuid, p.Name, p.Version)).ToListAsync();
        // For example, rows for the same ProcessGuid with Version 1 and Version 2 collapse to
        // Version 2 only. Groups keep the name order of their first row.
        return request.LatestVersion
            ? processes.GroupBy(p => p.ProcessGuid).Select(g => g.MaxBy(p => p.Version)!).ToList()
            : processes;
    }

    /// <inheritdoc />
    public async Task<List<ATRightAllowRight>> ListProcessesPermissions(ProcessUserRequest request)
    {
        // Called only for its not-found exception, so an unknown id throws before any rights are
        // read.
        await FindProcessAsync(request.ProcessId);
        return await rightsHelper.GetProcessRightsAsync(request.UserName, request.ProcessId);
    }

    /// <inheritdoc />
    public async Task<List<ProcessAllowedTemplateListDTO>> ListProcessesAllowedTemplates(ProcessUserRequest request)
    {
        var process = await FindProcessAsync(request.ProcessId);
        var groups = await rightsHelper.GetGroupGuidsAsync(request.UserName);
        // The join drops rights whose template row is missing, and only the user's groups count.
        var rows = await context.ProcessDocumentTemplateRights
            .Where(r => r.ProcessGuid == process.ProcessGuid && groups.Contains(r.GroupGuid))
            .Join(context.DocumentTemplates, r => r.DocumentTemplateId, t => t.Id, (r, t) => new { t.Id, t.Name, r.IsDefault })
            .ToListAsync();
        // A user in several groups may be allowed a template more than once.
        return rows.GroupBy(r => r.Id)
            .Select(g => new ProcessAllowedTemplateListDTO(g.Key, g.First().Name, g.Any(r => r.IsDefault))).ToList();
    }

    /// <inheritdoc />
    public async Task UpdateProcessDefaultTemplate(UpdateProcessDefaultTemplateRequest request)
    {
        // For example, rows T1 (default) and T2 with a request for T3 end as T1 and T2 not default
        // and a new T3 row as the default.
        var rows = await context.ProcessDocumentTemplateRights
            .Where(r => r.ProcessGuid == request.ProcessId && r.GroupGuid == request.GroupId).ToListAsync();
        if (!rows.Any(r => r.DocumentTemplateId == request.DocumentTemplateId))
        {
            var row = new ProcessDocumentTemplateRight
                { ProcessGuid = request.ProcessId, GroupGuid = request.GroupId, DocumentTemplateId = request.DocumentTemplateId };
            context.ProcessDocumentTemplateRights.Add(row);
            rows.Add(row);
        }
        rows.ForEach(r => r.IsDefault = r.DocumentTemplateId == request.DocumentTemplateId);
        await context.SaveChangesAsync();
        logger.LogInformation("Template {TemplateId} is the default of process {ProcessGuid} for group {GroupGuid}",
            request.DocumentTemplateId, request.ProcessId, request.GroupId);
    }

    /// <summary>
    /// Throws NotFoundException instead of returning null, so callers need no null check.
    /// </summary>
    private async Task<Process> FindProcessAsync(int processId) =>
        await context.Processes.FindAsync(processId) ?? throw new NotFoundException($"Process {processId} not found.");
}
