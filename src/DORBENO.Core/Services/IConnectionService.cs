using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Lists the connections between queues.
/// </summary>
public interface IConnectionService
{
    /// <summary>
    /// Lists the connections of a type whose source queue lies in a process the user's groups may view.
    /// </summary>
    Task<Response<List<ConnectionListItemDTO>>> ListConnections(ListConnectionRequest request);
}
