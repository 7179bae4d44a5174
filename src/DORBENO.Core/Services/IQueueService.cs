using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Lists the queues of processes.
/// </summary>
public interface IQueueService
{
    /// <summary>
    /// Gives the process and its queues on which the user's groups hold View; NotFound for an unknown process.
    /// </summary>
    Task<CodeResponse<ListQueuesResponseDTO>> ListQueues(ListQueuesRequest request);
}
