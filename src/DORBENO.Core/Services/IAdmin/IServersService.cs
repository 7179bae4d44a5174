using DORBENO.Core.DTO.IAdmin.Servers;
using DORBENO.Core.Models;

namespace DORBENO.Core.Services.IAdmin;

/// <summary>
/// Manages the servers on which the scheduler service runs tasks.
/// </summary>
public interface IServersService
{
    /// <summary>
    /// Lists all servers.
    /// </summary>
    Task<Response<List<ServerDetailsDTO>>> GetServersAsync();

    /// <summary>
    /// Returns a server; <c>NotFound</c> (no model) when unknown.
    /// </summary>
    Task<Response<ServerDetailsDTO>> GetServerDetailsAsync(string hostName);

    /// <summary>
    /// Adds a server; <c>BadRequest</c> for an empty or blank host name, <c>Conflict</c> when it exists.
    /// </summary>
    Task<Response<ServerDetailsDTO>> CreateServerAsync(CreateServerRequestDTO request);

    /// <summary>
    /// Changes a server; <c>NotFound</c> when unknown.
    /// </summary>
    Task<Response<ServerDetailsDTO>> UpdateServerAsync(string hostName, UpdateServerRequestDTO request);

    /// <summary>
    /// Deletes a server; false when unknown.
    /// </summary>
    Task<bool> DeleteServerAsync(string hostName);
}
