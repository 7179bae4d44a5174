namespace DORBENO.Core.Models.Request.Process;

/// <summary>
/// A document template of a process and directory group: the default to set, or one item of an allowed set.
/// </summary>
/// <param name="ProcessId">The process GUID.</param>
/// <param name="GroupId">The directory group GUID.</param>
/// <param name="DocumentTemplateId">The document template id.</param>
/// <param name="IsDefault">Whether the template is the group's default (limit-template call).</param>
public record UpdateProcessDefaultTemplateRequest(Guid ProcessId, Guid GroupId, int DocumentTemplateId, bool IsDefault);
