using DORBENO.Core.Models.Request.Process;

namespace DORBENO.Core.Services;

/// <summary>
/// Sets which document templates directory groups may use in processes.
/// </summary>
public interface IProcessDocumentTemplateRightsService
{
    /// <summary>
    /// For each process and group in the list, replaces the allowed templates with the list's templates.
    /// </summary>
    Task UpdateProcessLimitTemplate(List<UpdateProcessDefaultTemplateRequest> request);
}
