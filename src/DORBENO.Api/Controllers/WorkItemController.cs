/*
 * Routes HTTP requests about work items to IWorkItemService: reading lists, creating and changing
 * items, managing their locks, and bulk deletion. Each action first takes the user name via
 * JwtTokenHelper.GetUserName and returns that helper's error result when the name is empty.
 * Service results reach the client in one of three ways. ResponseMapper turns the service's code
 * into an HTTP result; Ok returns the raw service response as 200; BadRequest is used when a
 * response string, result flag or NotFoundException signals failure. Apart from the two list
 * actions, every action catches any exception, logs it with the user name and returns a 500 with a
 * fixed message.
 */
using DORBENO.Api.Enum;
using DORBENO.Api.Helpers;
using DORBENO.Api.ViewModels.WorkItem;
using DORBENO.Core.Ldap.Models;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using DORBENO.Services;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.Api.Controllers
{
    /// <summary>
    /// [Authorize] here covers every action, and [controller] resolves to WorkItem, so all routes
    /// start with api/WorkItem. Per-action attributes such as the role on deletion add to this
    /// requirement rather than replacing it.
    /// </summary>
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    [SwaggerTag("Controller for managing work items.")]
    public class WorkItemController : ControllerBase
    {
        private readonly IWorkItemService _workItemService;
        private readonly ILogger<WorkItemController> _logger;

        public WorkItemController(
            IWorkItemService workItemService,
            ILogger<WorkItemController> logger
        )
        {
            _workItemService = workItemService;
            _logger = logger;
        }

        [HttpGet]
        [SwaggerOperation(Summary = "Retrieves work items from a specified queue.")]
        [ProducesResponseType(
            typeof(DORBENO.Core.Models.CodeResponse<List<DORBENO.Core.DTO.WorkItemListItemDTO>>),
            StatusCodes.Status200OK
        )]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetWorkItems([FromQuery] int queueId)
        {
            // If the token yields no user name, the helper's ready-made error result is returned
            // and no service call is made.
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;
            // The queue id from the query string is combined with the caller's name in a
            // WorkItemByQueueRequest. The inbox action below sends a BaseRequest carrying only the
            // name, so the request type is what separates the two lists.
            var originalResponse = await _workItemService.ListWorkItems(
                new WorkItemByQueueRequest(userName, queueId)
            );
            // The mapped IActionResult is returned unchanged after the log call, so the HTTP
            // status is whatever ResponseMapper derived from the service's code. With no
            // try/catch, exceptions leave the action.
            var viewModel = ResponseMapper<List<DORBENO.Core.DTO.WorkItemListItemDTO>>.MapServiceResponse(originalResponse);
            _logger.LogInformation(
                "Successfully retrieved work items for user {UserName} from queue {QueueName}",
                userName,
                queueId
            );
            return viewModel;
        }

        [HttpGet("inbox")]
        [SwaggerOperation(
            Summary = "Retrieves work items for the current user's inbox."
        )]
        [ProducesResponseType(
            typeof(DORBENO.Core.Models.CodeResponse<List<DORBENO.Core.DTO.WorkItemInboxListItemDto>>),
            StatusCodes.Status200OK
        )]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetWorkItemsForUser()
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;
            // With no queue given, the request holds just the caller's name, which is what makes
            // this the inbox list.
            var originalResponse = await _workItemService.ListWorkItems(
                new BaseRequest(userName)
            );
            // This envelope is mapped with WorkItemInboxListItemDto, an item type different from
            // the queue list's WorkItemListItemDTO.
            var viewModel =
                ResponseMapper<List<DORBENO.Core.DTO.WorkItemInboxListItemDto>>.MapServiceResponse(
                    originalResponse
                );
            _logger.LogInformation(
                "Successfully retrieved work items for user {UserName} inbox",
                userName
            );
            return viewModel;
        }

        [HttpPost("create")]
        [SwaggerOperation(Summary = "Creates work item.")]
        [ProducesResponseType(
            typeof(DORBENO.Core.Models.Response<List<DORBENO.Core.DTO.WorkItemListItemDTO>>),
            StatusCodes.Status200OK
        )]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateWorkItem(
            [FromBody] CreateWorkItemRequest createWorkItemRequest
        )
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;

            try
            {
                // The request body and the caller are passed to the service as separate arguments.
                // The response goes straight into Ok, so the status is 200 whenever no exception
                // is thrown, whatever the response contains.
                var response = await _workItemService.CreateWorkItemAsync(
                    createWorkItemRequest,
                    userName
                );
                _logger.LogInformation(
                    "Work item successfully created by user {UserName}.",
                    userName
                );
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "An error occurred while creating work item for user {UserName}.",
                    userName
                );
                // The exception is logged in full, but the client receives only this fixed text.
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while creating the work item.");
            }
        }

        [HttpPost("clone")]
        [SwaggerOperation(Summary = "Clones a work item.")]
        [ProducesResponseType(
            typeof(DORBENO.Core.Models.CodeResponse<DORBENO.Core.DTO.WorkItemListItemDTO>),
            StatusCodes.Status200OK
        )]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CloneWorkItem(
            [FromBody] CloneWorkItemRequest cloneWorkItemRequest
        )
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;

            try
            {
                // Unlike creation, the clone result goes through ResponseMapper, so a non-success
                // code from the service becomes the matching non-200 status instead of a 200.
                var response = await _workItemService.CloneWorkItemAsync(
                    cloneWorkItemRequest,
                    userName
                );

                return ResponseMapper<DORBENO.Core.DTO.WorkItemListItemDTO>.MapServiceResponse(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "An error occurred while cloning work item for user {UserName}.",
                    userName
                );
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while cloning the work item.");
            }
        }

        [HttpPatch("forward")]
        [SwaggerOperation(Summary = "Forwards a work-item.")]
        [ProducesResponseType(
            typeof(DORBENO.Core.Models.CodeResponse<DORBENO.Core.DTO.WorkItemListItemDTO>),
            StatusCodes.Status200OK
        )]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ForwardWorkItem(
            [FromBody] ForwardWorkItemRequest forwardWorkItemRequest
        )
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;

            try
            {
                // Forwarding follows the clone pattern: the body and caller go to the service, and
                // ResponseMapper sets the status from the returned code.
                var response = await _workItemService.ForwardWorkItemAsync(
                    forwardWorkItemRequest,
                    userName
                );

                return ResponseMapper<DORBENO.Core.DTO.WorkItemListItemDTO>.MapServiceResponse(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "An error occurred while forwarding work item for user {UserName}.",
                    userName
                );
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while forwarding the work item.");
            }
        }

        [HttpPatch("{workItemReferenceId:int}/lock")]
        [SwaggerOperation(Summary = "Locks a work-item for a specific user.")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> LockWorkItem([FromRoute] int workItemReferenceId)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;

            try
            {
                // The lock is requested for this caller. The response's ResponseModel is a string:
                // null or empty counts as a failed lock and yields 400, and any other value yields
                // 200 with the whole response object.
                var response = await _workItemService.LockWorkItemAsync(
                    workItemReferenceId,
                    userName
                );

                if (string.IsNullOrEmpty(response.ResponseModel))
                {
                    _logger.LogWarning(
                        "Failed to lock work item {WorkItemId} for user {UserName}.",
                        workItemReferenceId,
                        userName
                    );
                    // A failed lock is logged as a warning, not an error, because it comes back as
                    // a result rather than an exception.
                    return BadRequest("Work item could not be locked.");
                }

                _logger.LogInformation(
                    "Work item {WorkItemId} successfully locked by user {UserName}.",
                    workItemReferenceId,
                    userName
                );
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "An error occurred while locking work item {WorkItemId} for user {UserName}.",
                    workItemReferenceId,
                    userName
                );
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while locking the work item.");
            }
        }
        
        [HttpGet("{workItemReferenceId:int}/isWorkitemLocked")]
        [SwaggerOperation(Summary = "Checks if work item is locked for a specific user.")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> IsLockedForUserByWorkItemReferenceId([FromRoute] int workItemReferenceId)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;

            try
            {
                // The service's answer is returned through Ok as is, with no mapping of codes.
                var response = await _workItemService.IsLockedForUserByWorkItemReferenceId(
                    workItemReferenceId,
                    userName
                );

                _logger.LogInformation(
                    "Returned bool value that indicates if work item {WorkItemId} successfully locked by user {UserName}.",
                    workItemReferenceId,
                    userName
                );
                return Ok(response);
            }
            catch (Core.Exceptions.NotFoundException e)
            {
                // NotFoundException is caught before the general handler, so a missing work item
                // yields 400 with the exception's message rather than 500. C# requires the catch
                // for a derived exception type to come before the one for its base type.
                return BadRequest(e.Message);
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "An error occurred while returning bool value that indicates if work item {WorkItemId} successfully locked by user {UserName}.",
                    workItemReferenceId,
                    userName
                );
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while checking work items lock.");
            }
        }

        [HttpPatch("{workItemReferenceId:int}/unlock")]
        [SwaggerOperation(Summary = "Unlocks a work-item.")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> UnlockWorkItem([FromRoute] int workItemReferenceId)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;

            try
            {
                // Only the work item id is passed to the service; the caller's name is used for
                // the guard and the log. The same empty-ResponseModel check as in locking decides
                // between 400 and 200.
                var response = await _workItemService.UnlockWorkItemAsync(workItemReferenceId);

                if (string.IsNullOrEmpty(response.ResponseModel))
                {
                    _logger.LogWarning(
                        "Failed to unlock work item {WorkItemId}.",
                        workItemReferenceId
                    );
                    return BadRequest("Work item could not be unlocked.");
                }

                _logger.LogInformation(
                    "Work item {WorkItemId} successfully unlocked by user {UserName}.",
                    workItemReferenceId,
                    userName
                );
                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "An error occurred while unlocking work item {WorkItemId} for user {UserName}.",
                    workItemReferenceId,
                    userName
                );
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while unlocking the work item.");
            }
        }
        
        /// <summary>
        /// This action carries no Swagger or response-type attributes, so its documentation shows
        /// only what the framework infers.
        /// </summary>
        [HttpPatch("rename")]
        public async Task<IActionResult> RenameWorkItem([FromBody] RenameWorkItemRequest renameWorkItemRequest)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(
                HttpContext,
                _logger,
                out var error
            );
            if (string.IsNullOrEmpty(userName))
                return error;

            try
            {
                // NewName and WorkItemReferenceId are read from the body and passed in that order.
                // The result goes to Ok without mapping, so any non-exception outcome returns 200.
                var response = await _workItemService.RenameWorkItemAsync(renameWorkItemRequest.NewName,renameWorkItemRequest.WorkItemReferenceId);

                return Ok(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(
                    ex,
                    "An error occurred while renaming work item for user {UserName}.",
                    userName
                );
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while renaming the work item.");
            }
        }

        /// <summary>
        /// The role attribute below adds to the class-level [Authorize], so the caller must be
        /// authenticated and in the role named PDAdminGroup. That string is produced by nameof, so
        /// renaming the enum member changes which role is required.
        /// </summary>
        [HttpPost("delete")]
        [Authorize(Roles = nameof(UserGroups.PDAdminGroup))]
        [SwaggerOperation(Summary = "Deletes work items and related data (EF, one transaction).")]
        [ProducesResponseType(
            typeof(DORBENO.Core.Models.Response<string>),
            StatusCodes.Status200OK
        )]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> DeleteWorkItems([FromBody] List<int> workItemIds, CancellationToken ct)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            // A null or empty list is rejected with 400 before any logging or service call
            // happens.
            if (workItemIds == null || workItemIds.Count == 0)
                return BadRequest("WorkItemIds are required.");

            try
            {
                // The ids are joined with commas for the log. For example, ids 3, 7 and 9 log as
                // "3,7,9" with a count of 3.
                _logger.LogInformation("User {UserName} requested deletion of {Count} work items: {Ids}",
                    userName, workItemIds.Count, string.Join(",", workItemIds));

                // ASP.NET Core binds ct to the request's cancellation token, and it is passed on
                // so the service can observe a client disconnect.
                var result = await _workItemService.DeleteWorkItemsAsync(workItemIds, ct);

                // A result whose Success is false becomes 400 with the service's message. The
                // completion log below is written only after this check passes.
                if (result.Success == false)
                {
                    return BadRequest(result.Message);
                }

                _logger.LogInformation("User {UserName} deleted {Count} work items: {Ids}",
                    userName, workItemIds.Count, string.Join(",", workItemIds));

                return Ok(result);
            }
            catch (Exception ex)
            {
                // Exceptions, including any raised when ct is cancelled, end here as a 500 with a
                // fixed message.
                _logger.LogError(ex, "Error deleting work items for user {UserName}.", userName);
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while deleting work items.");
            }
        }
    }
}
