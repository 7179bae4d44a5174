using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using DORBENO.Core.Services;
using Swashbuckle.AspNetCore.Annotations;
using DORBENO.Api.OptionsSetup;
using DORBENO.Core.Models.Request;
using DORBENO.Core.DTO;
using DORBENO.Api.Helpers;
using Microsoft.AspNetCore.Authorization;

namespace DORBENO.Api.Controllers
{
    /// <summary>
    /// Controller for managing button-related operations.
    /// </summary>
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    public class ButtonsController : ControllerBase
    {
        private IButtonService _buttonService;
        private ILogger<ButtonsController> _logger;
        /// <summary>
        /// Both dependencies come from dependency injection and are assigned only here.
        /// </summary>
        public ButtonsController(IButtonService buttonService, ILogger<ButtonsController> logger)
        {
            _buttonService = buttonService;
            _logger = logger;
        }
        /// <summary>
        /// Retrieves a list of buttons for a specific queue
        /// </summary>
        /// <remarks>
        /// Gets buttons available for the authenticated user in the specified queue,
        /// optionally filtered by work item reference ID.
        /// </remarks>
        /// <param name="queueId">The ID of the queue to retrieve buttons from</param>
        /// <param name="workItemReferenceId">Optional unique identifier of the work item to filter buttons</param>
        /// <returns>A list of available buttons</returns>
        [HttpGet]
        [SwaggerOperation(Summary = "Retrieves a list of buttons for a specific queue",
           Description = "Gets buttons available for the authenticated user in the specified queue, optionally filtered by work item reference ID.")]
        [ProducesResponseType(typeof(List<ButtonListItemDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetButtonsList([FromQuery] int queueId, [FromQuery] int? workItemReferenceId = null)
        {
            // An empty string is treated like null here, but actionResult is set only when the
            // token lookup failed, so an empty email claim would pass a null result along.
            var userName = JwtTokenHelper.GetUserName(HttpContext, _logger, out var actionResult);
            if (string.IsNullOrEmpty(userName))
            {
                // On a failed token read, this is the 401 built by JwtTokenHelper.
                return actionResult!;
            }
            try
            {
                // workItemReferenceId stays null when the query string leaves it out.
                var buttons = await _buttonService.ListButtons(new ButtonRequest(userName, queueId, workItemReferenceId));
                // The mapper chooses the status code from the service's response code; the success
                // log below is written for any mapped code.
                var result = ResponseMapper<List<ButtonListItemDTO>>.MapServiceResponse(buttons);
                _logger.LogInformation("Successfully retrieved buttons for user {UserName} from queue {QueueId}", userName, queueId);
                return result;
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while retrieving buttons for user {UserName} from queue {QueueId}", userName, queueId);
                // Exceptions from the service become a 500 here, so the exception middleware never
                // sees them for this endpoint.
                return StatusCode(StatusCodes.Status500InternalServerError, new { Error = "An error occurred while retrieving buttons.", Details = ex.Message });
            }
        }
    }
}
