/*
 * Admin create, read, update and delete endpoints for servers keyed by host name, each delegating
 * to the injected servers service. Read, create and update pass the service's response straight
 * through, using its Code as the HTTP status and the whole response as the body, so the service
 * decides the outcome code. Actions that take a host name reject a null or empty one with 400
 * before touching the service. Delete makes two calls in order: a lookup to confirm the server
 * exists, then the delete itself. Every service call sits in a try block whose catch logs the
 * exception and returns 500 with a short error text plus the exception message.
 */
using DORBENO.Core.DTO.IAdmin.Servers;
using DORBENO.Core.Models;
using DORBENO.Core.Services.IAdmin;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.AdminApi.Controllers
{
    /// <summary>
    /// The class-level Authorize applies to every action below, so each of them needs the
    /// PDAdminGroup role.
    /// </summary>
    [Authorize(Roles = "PDAdminGroup")]
    [Route("admin/[controller]")]
    [ApiController]
    public class ServersController : ControllerBase
    {
        readonly IServersService _serversService;
        readonly ILogger<ServersController> _logger;

        public ServersController(
            IServersService serversService,
            ILogger<ServersController> logger)
        {
            _serversService = serversService;
            _logger = logger;
        }

        /// <summary>
        /// Get All Server   
        /// </summary>
        [HttpGet]
        [SwaggerOperation(Summary = "Gets all servers", Description = "Returns all available servers.")]
        [ProducesResponseType(typeof(List<CodeResponse<ServerDetailsDTO>>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetServers()
        {
            try
            {
                var serverResponse = await _serversService.GetServersAsync();
                // The response's Code is cast to its integer status and sent with the full
                // response as body. For example, a Code of NotFound becomes 404. An exception from
                // the service skips this and lands in the catch instead.
                return StatusCode((int)serverResponse.Code,serverResponse);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while fetching servers");
                // The body pairs a fixed error string with the exception's message text, so the
                // client sees both.
                return StatusCode(StatusCodes.Status500InternalServerError, new { error = "Error fetching servers", details = ex.Message });
            }
        }

        /// <summary>
        /// Get Server
        /// </summary>
        /// <param name="hostName"></param>
        [HttpGet("{hostName}")]
        [SwaggerOperation(Summary = "Gets a single server", Description = "Returns details about a single server.")]
        [ProducesResponseType(typeof(CodeResponse<ServerDetailsDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetServerDetails(string hostName)
        {
            // A null or empty host name returns 400 at once, without any call to the service.
            if (string.IsNullOrEmpty(hostName))
            {
                return BadRequest("Invalid host name.");
            }

            try
            {
                var serverResponse = await _serversService.GetServerDetailsAsync(hostName);

                // Only a null service response is turned into 404 here; a non-null response
                // carrying a not-found Code still flows through the status pass-through below.
                if (serverResponse == null)
                {
                    return NotFound($"Server with host name {hostName} not found.");
                }

                return StatusCode((int)serverResponse.Code,serverResponse);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while fetching server");
                return StatusCode(StatusCodes.Status500InternalServerError, new { error = "Error fetching server", details = ex.Message });
            }
        }

        /// <summary>
        /// Create Server
        /// </summary>
        /// <param name="createServerRequest"></param>
        [HttpPost]        
        [SwaggerOperation(Summary = "Create new server", Description = "Creates a new server.")]
        [ProducesResponseType(typeof(CodeResponse<ServerDetailsDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        public async Task<IActionResult> CreateServer([FromBody] CreateServerRequestDTO createServerRequest)
        {
            try
            {
                var serverResponse = await _serversService.CreateServerAsync(createServerRequest);
                // Status and body both come from the service response, so whatever Code it
                // returns, not only the documented 200 or 400, reaches the client.
                return StatusCode((int)serverResponse.Code,serverResponse);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while creating server");
                return StatusCode(StatusCodes.Status500InternalServerError, new { error = "Error creating server", details = ex.Message });
            }
        }

        /// <summary>
        /// Update Server
        /// </summary>
        /// <param name="hostName"></param>
        /// <param name="updateServerRequest"></param>
        [HttpPut("{hostName}")]
        [SwaggerOperation(Summary = "Updates a server", Description = "Updates an existing server.")]
        [ProducesResponseType(typeof(CodeResponse<ServerDetailsDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> UpdateServer(string hostName, [FromBody] UpdateServerRequestDTO updateServerRequest)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                return BadRequest("Invalid host name.");
            }

            try
            {
                // The route host name and the body are passed to the service separately, and the
                // response's Code becomes the status, as in the read actions.
                var serverResponse = await _serversService.UpdateServerAsync(hostName, updateServerRequest);
                return StatusCode((int)serverResponse.Code,serverResponse);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while updating server");
                return StatusCode(StatusCodes.Status500InternalServerError, new { error = "Error updating server", details = ex.Message });
            }
        }

        /// <summary>
        /// Delete Server
        /// </summary>
        /// <param name="hostName"></param>
        [HttpDelete("{hostName}")]
        [SwaggerOperation(Summary = "Deletes a server", Description = "Deletes an existing server.")]
        [ProducesResponseType(StatusCodes.Status204NoContent)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> DeleteServer(string hostName)
        {
            if (string.IsNullOrEmpty(hostName))
            {
                return BadRequest("Invalid host name.");
            }

            try
            {
                // The lookup runs first so that a missing server is answered with 404 rather than
                // going on to the delete call.
                var server = await _serversService.GetServerDetailsAsync(hostName);

                // Like GetServerDetails, a null response counts as not found, and so does a
                // response with no model.
                if (server?.ResponseModel == null)
                {
                    return NotFound($"Server with host name {hostName} not found.");
                }

                // The delete call's result is not read; as long as it does not throw, the action
                // answers 204 with no body.
                await _serversService.DeleteServerAsync(hostName);

                return NoContent();
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error while deleting server");
                return StatusCode(StatusCodes.Status500InternalServerError, new { error = "Error deleting server", details = ex.Message });
            }
        }
    }
}
