using DORBENO.Api.OptionsSetup;
using DORBENO.Core.DTO;
using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.Api.Controllers
{
    /// <summary>
    /// Controller for managing connection-related operations.
    /// </summary>
    [Authorize(Roles = "PDAdminGroup")]
    [Route("api/[controller]")]
    [ApiController]
    public class ConnectionController : ControllerBase
    {
        private IConnectionService _connectionService;
        private ILogger<ConnectionController> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConnectionController"/> class.
        /// </summary>
        /// <param name="connectionService">The connection service.</param>
        /// <param name="logger">The logger instance.</param>
        public ConnectionController(IConnectionService connectionService, ILogger<ConnectionController> logger)
        {
            _connectionService = connectionService;
            _logger = logger;
        }

        /// <summary>
        /// Retrieves a list of connections associated with the authenticated user.
        /// </summary>
        /// <returns>An ActionResult containing the list of connections or an error response.</returns>
        [SwaggerResponse(StatusCodes.Status200OK, "Returns the list of connections", typeof(Response<ConnectionListItemDTO[]>))]
        [SwaggerResponse(StatusCodes.Status401Unauthorized, "If the token is invalid or missing")]
        [HttpGet("list")]
        public async Task<IActionResult> GetConnections([FromQuery] ATConnectionType connectionType)
        {
            // Assigned only inside the try, since the catch always returns.
            string userName;
            try
            {
                 // Any exception from reading the token, including a parse failure, is answered
                 // with a 401 below.
                 userName = JwtTokenHelper.GetUserEmailFromToken(HttpContext);
                _logger.LogInformation("Fetching connections for user {UserName}", userName);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error retrieving user email from token");
                return Unauthorized(new { Error = "Invalid or missing token", Details = ex.Message });
            }
            
            // Exceptions from the service are not caught here; they reach the exception
            // middleware.
            var connections = await _connectionService.ListConnections(new ListConnectionRequest(userName, connectionType));
            // The connections object is logged by value, so what appears depends on how the logger
            // renders it.
            _logger.LogInformation("Successfully fetched {connections} connections for user {UserName}", connections, userName);
            return Ok(connections);
        }
    }
}
