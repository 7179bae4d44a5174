using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Reads and sets the rights of directory groups on processes and queues (administration).
/// </summary>
public interface IRightsService
{
    /// <summary>
    /// Gives a group's rights on a process.
    /// </summary>
    Task<Response<ProcessPermissionsDTO>> ListProcessRights(ProcessRightsRequest request);

    /// <summary>
    /// Gives a group's rights on a queue.
    /// </summary>
    Task<Response<QueuePermissionDTO>> ListQueuesRights(QueueRightsRequest request);

    /// <summary>
    /// Replaces a group's rights on a process or a queue.
    /// </summary>
    Task UpdateRights(UpdateRightsRequest request);
}
