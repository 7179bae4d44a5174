/*
 * Serves the calling user's notifications over HTTP: reading them, counting unread ones, creating,
 * marking and deleting them, plus two diagnostic endpoints. Every action first resolves the user
 * name through JwtTokenHelper.GetUserName and returns the helper's error result when that name is
 * null or empty, so no service call runs without a name. Work is delegated to
 * INotificationService, keyed by that name. Results come back in one of two ways: through Mapster
 * Adapt into view models and then ResponseMapper, or as anonymous objects passed to Ok. The
 * controller keeps no state between requests beyond its injected service and logger.
 */
using DORBENO.Api.Dto.RequestModel;
using DORBENO.Api.ViewModels.Forms;
using DORBENO.Core.DTO;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Mapster;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.Api.Controllers
{
    /// <summary>
    /// [Authorize] on the class applies to every action, so the framework rejects unauthenticated
    /// requests before any action body runs. The [controller] token resolves to the class name
    /// without its Controller suffix, giving the base path api/Notification.
    /// </summary>
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    [SwaggerTag("Controller for notifications.")]
    public class NotificationController : ControllerBase
    {
        private readonly INotificationService _notificationService;
        private readonly ILogger<NotificationController> _logger;
        /// <summary>
        /// Both dependencies come from dependency injection, and each request gets its own
        /// controller instance.
        /// </summary>
        public NotificationController(INotificationService notificationService,
            ILogger<NotificationController> logger)
        {
            _notificationService = notificationService;
            _logger = logger;
        }

        [HttpGet]
        [SwaggerOperation(Summary = "Retrieves notifications for a specified type.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.CodeResponse<List<NotificationListViewModel>>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ListNotificationsByUser()
        {
            // GetUserName returns the name and, through the out parameter, an IActionResult to
            // send back when it cannot. The same two-line guard opens every action; without it the
            // service would be called with an empty user name.
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            // Only the caller's user name scopes this list, since the action takes no other
            // parameter.
            var response = await _notificationService.ListNotificationsByUserNameAsync(userName);

            // Mapster converts the whole service envelope into a CodeResponse of
            // NotificationListViewModel, code and message included, matching members by name. The
            // list items are converted in the same call.
            var viewModel = response.Adapt<DORBENO.Core.Models.CodeResponse<List<NotificationListViewModel>>>();
            
            // ResponseMapper turns the envelope's code into the HTTP result. This action has no
            // try/catch, so an exception from the service or the mapping leaves the action
            // unhandled and is left to the ASP.NET Core pipeline.
            return Helpers.ResponseMapper<List<NotificationListViewModel>>.MapServiceResponse(viewModel);
        }

        [HttpGet("unreadCount")]
        [SwaggerOperation(Summary = "Retrieves the number of unread notifications.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.CodeResponse<int>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetUnreadCount()
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            // The count is passed to ResponseMapper as the service returned it, without Adapt,
            // because an int needs no view-model conversion.
            var response = await _notificationService.GetUnreadCountAsync(userName);

            return Helpers.ResponseMapper<int>.MapServiceResponse(response);
        }

        [HttpGet("{id}")]
        [SwaggerOperation(Summary = "Retrieves a specific notification by ID.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.CodeResponse<NotificationItemViewModel>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetNotification(int id)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            try
            {
                var response = await _notificationService.GetNotificationAsync(id, userName);

                // There are three outcomes here. A null envelope gives 404 with the id in the
                // text. A non-Success code has its envelope adapted and mapped, so its status
                // comes from ResponseMapper. Success falls through to the item itself.
                if (response == null) return NotFound($"Notification with id {id} not found");
                if (response.Code != DORBENO.Core.Enums.ResponseCode.Success)
                    return Helpers.ResponseMapper<NotificationItemViewModel>.MapServiceResponse(response.Adapt<DORBENO.Core.Models.CodeResponse<NotificationItemViewModel>>());

                // On success only ResponseModel is adapted, so the 200 body is the bare
                // NotificationItemViewModel rather than the CodeResponse envelope the error branch
                // produces.
                var viewModel = response.ResponseModel.Adapt<NotificationItemViewModel>();

                return Ok(viewModel);
            }
            catch (Exception ex)
            {
                // Any exception from the service or from mapping ends here. The id and user name
                // go into the log as structured fields, while the client gets only a fixed
                // message.
                _logger.LogError(ex, "An error occurred while getting notification details for notification ID {Id} and user {UserName}.", id, userName);
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while getting notification details");
            }
        }

        [HttpGet("workitem/{workItemReferenceId}")]
        [SwaggerOperation(Summary = "Retrieves notifications for a specific work item.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.CodeResponse<List<NotificationListViewModel>>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ListNotificationsByWorkItem(int workItemReferenceId)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            try
            {
                // WorkItemCommentsRequest takes the caller and the work item reference id in that
                // positional order. For example, a GET to api/Notification/workitem/42 builds a
                // request for work item 42 on behalf of the resolved user.
                var request = new WorkItemCommentsRequest(userName, workItemReferenceId);
                var response = await _notificationService.ListWorkItemNotifications(request);

                // The same envelope-level Adapt as the user listing is used, so both list
                // endpoints produce the same CodeResponse shape.
                var viewModel = response.Adapt<DORBENO.Core.Models.CodeResponse<List<NotificationListViewModel>>>();

                return Helpers.ResponseMapper<List<NotificationListViewModel>>.MapServiceResponse(viewModel);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while listing notifications for work item {WorkItemReferenceId} and user {UserName}.", workItemReferenceId, userName);
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while listing notifications");
            }
        }


        [HttpPost("create")]
        [SwaggerOperation(Summary = "Creates a new notification.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.CodeResponse<NotificationItemViewModel>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateNotification([FromBody] CreateNotificationRequest createNotificationRequest)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            try
            {
                // The request is logged before the service call, so a failed creation still leaves
                // a record of the type and resource that were attempted.
                _logger.LogInformation("User {UserName} creating notification type {NotificationType} for {ResourceType} {ResourceId}", 
                    userName, createNotificationRequest.NotificationType, createNotificationRequest.ResourceType, createNotificationRequest.ResourceId);

                // The service returns the new id. Ok then wraps it in an anonymous object under
                // Data.NotificationId, together with Success and Message, rather than a
                // CodeResponse.
                var notificationId = await _notificationService.CreateNotificationAsync(createNotificationRequest);
 
                return Ok(new
                {
                    Success = true,
                    Data = new { NotificationId = notificationId },
                    Message = "Notification created successfully"
                });
            }
            catch (Exception ex)
            {
                // Only the user name is logged here; the request details were already logged
                // before the call.
                _logger.LogError(ex, "An error occurred while creating notification for user {UserName}.", userName);
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while creating the notification");
            }
        }

        [HttpPut("{id}/read")]
        [SwaggerOperation(Summary = "Marks a notification as read.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.Response<string>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> MarkAsRead(int id)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            try
            {
               
                // The id and the caller's name are both handed to the service, which reports its
                // outcome as a code in the response.
                var response = await _notificationService.MarkAsReadAsync(id, userName);

                // NotFound is checked before ResponseMapper so the 404 body is the service's own
                // message text. Every other code, success or failure, is translated by
                // ResponseMapper.
                if (response.Code == DORBENO.Core.Enums.ResponseCode.NotFound)
                    return NotFound(response.Message);
                return Helpers.ResponseMapper<string>.MapServiceResponse(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while marking notification {NotificationId} as read for user {UserName}.", id, userName);
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while marking notification as read");
            }
        }

        [HttpDelete("{id}")]
        [SwaggerOperation(Summary = "Deletes a notification.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.Response<string>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> DeleteNotification(int id)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            try
            {
                // The deletion attempt is logged before the service call, so it is recorded even
                // if the call throws.
                _logger.LogInformation("User {UserName} deleting notification {NotificationId}", userName, id);

                var response = await _notificationService.DeleteNotificationAsync(id, userName);

                // This is the same NotFound-first handling as MarkAsRead: 404 carries the service
                // message, and all other codes go through ResponseMapper.
                if (response.Code == DORBENO.Core.Enums.ResponseCode.NotFound)
                    return NotFound(response.Message);

                return Helpers.ResponseMapper<string>.MapServiceResponse(response);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "An error occurred while deleting notification {NotificationId} for user {UserName}.", id, userName);
                return StatusCode(StatusCodes.Status500InternalServerError, "An error occurred while deleting the notification");
            }
        }

        [HttpPost("test")]
        [SwaggerOperation(Summary = "Test notification endpoint for debugging.")]
        [ProducesResponseType(typeof(DORBENO.Core.Models.Response<string>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> TestNotificationEndpoint([FromBody] TestNotificationRequest request)
        {
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            try
            {
                // The @ in {@Request} asks logging providers that support destructuring to record
                // the request's properties rather than its ToString text.
                _logger.LogInformation("Test notification request from user {UserName}: {@Request}", userName, request);

                // Try to create a test notification
                var createRequest = new CreateNotificationRequest(
                    request.RecipientUserName,
                    DORBENO.Core.Enums.NotificationTypeEnums.WorkItemStatusChanged,
                    DORBENO.Core.Enums.NotificationPriorityEnums.Normal,
                    "Test Notification",
                    "This is a test notification to verify the endpoint works correctly.",
                    "Test notification from API",
                    "WorkItem",
                    request.WorkItemReferenceId,
                    userName,
                    null,
                    null,
                    null,
                    new Dictionary<string, object>()
                );

                // The request built above fixes the notification type to WorkItemStatusChanged,
                // the priority to Normal, the resource type to "WorkItem", and the title and
                // texts. Only the recipient and work item id come from the body, and the caller's
                // name fills the ninth argument. The arguments are positional, so reordering the
                // constructor's parameters would shift same-typed values, such as the strings,
                // without a compile error.
                var notificationId = await _notificationService.CreateNotificationAsync(createRequest);

                // The success body has the same shape CreateNotification returns, with a UTC
                // timestamp added.
                return Ok(new
                {
                    Success = true,
                    Data = new { NotificationId = notificationId },
                    Message = "Test notification created successfully",
                    Timestamp = DateTime.UtcNow
                });
            }
            catch (Exception ex)
            {
                // ex.Message is logged as an extra structured field next to the exception itself.
                // The 500 body is an anonymous object with Success set to false, unlike the
                // plain-string bodies of the other actions.
                _logger.LogError(ex, "Test notification failed for user {UserName}: {Error}", userName, ex.Message);
                return StatusCode(StatusCodes.Status500InternalServerError, new
                {
                    Success = false,
                    Error = "An error occurred while creating the test notification",
                    Timestamp = DateTime.UtcNow
                });
            }
        }

        [HttpGet("test-connection")]
        [SwaggerOperation(Summary = "Test notification controller connection.")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        public IActionResult TestConnection()
        {
            // This action is synchronous and calls no service. A 200 here shows only that routing,
            // authentication and user-name extraction work; it says nothing about notification
            // storage.
            var userName = OptionsSetup.JwtTokenHelper.GetUserName(HttpContext, _logger, out var error);
            if (string.IsNullOrEmpty(userName)) return error;

            try
            {
                _logger.LogInformation("Test connection requested by user {UserName}", userName);
                
                return Ok(new
                {
                    Success = true,
                    Message = "Notification controller is working correctly",
                    User = userName,
                    Timestamp = DateTime.UtcNow,
                    Controller = "NotificationController"
                });
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Test connection failed for user {UserName}: {Error}", userName, ex.Message);
                return StatusCode(StatusCodes.Status500InternalServerError, new
                {
                    Success = false,
                    Error = ex.Message,
                    Timestamp = DateTime.UtcNow
                });
            }
        }
    }
} 
