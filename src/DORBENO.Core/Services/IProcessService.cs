using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Models.Request.Process;

namespace DORBENO.Core.Services;

/// <summary>
/// Lists processes and the user's rights and templates in them.
/// </summary>
public interface IProcessService
{
    /// <summary>
    /// Lists the processes on which the user's groups hold View, optionally only the latest version of each.
    /// </summary>
    Task<List<ProcessListItemDTO>> ListProcesses(ListProcessRequest request);

    /// <summary>
    /// Lists the rights the user's groups hold on a process; throws NotFoundException for an unknown process.
    /// </summary>
    Task<List<ATRightAllowRight>> ListProcessesPermissions(ProcessUserRequest request);

    /// <summary>
    /// Lists the templates allowed for the user's groups in a process, the default marked.
    /// </summary>
    Task<List<ProcessAllowedTemplateListDTO>> ListProcessesAllowedTemplates(ProcessUserRequest request);

    /// <summary>
    /// Makes the template the only default of the process and group, allowing it if it was not.
    /// </summary>
    Task UpdateProcessDefaultTemplate(UpdateProcessDefaultTemplateRequest request);
}
