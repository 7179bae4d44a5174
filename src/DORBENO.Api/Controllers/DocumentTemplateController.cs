using DORBENO.Api.OptionsSetup;
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.Api.Controllers
{
    /// <summary>
    /// Controller for managing Document templates.
    /// </summary>
    [Route("api/[controller]")]
    [SwaggerTag("Controller for managing Document templates.")]
    [ApiController]
    [Authorize]
    public class DocumentTemplateController : ControllerBase
    {
        private readonly IDocumentTemplateService documentTemplateService;
        private readonly ILogger<DocumentTemplateController> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentTemplateController"/> class.
        /// </summary>
        /// <param name="documentTemplateService">The document template service.</param>
        /// <param name="logger">The logger instance for logging.</param>
        public DocumentTemplateController(
            IDocumentTemplateService documentTemplateService,
            ILogger<DocumentTemplateController> logger)
        {
            // Both dependencies come from dependency injection and are kept for the lifetime of
            // the controller.
            this.documentTemplateService = documentTemplateService;
            this.logger = logger;
        }

        /// <summary>
        /// Retrieves a list of document templates.
        /// </summary>
        /// <returns>
        /// A task representing the asynchronous operation, yielding an <see cref="IActionResult"/> 
        /// containing a serialized <see cref="ProcessResponse"/> object with the list of documents.
        /// </returns>
        /// <remarks>
        /// This method requires authentication as the JWT token will be decoded to identify the logged-in user 
        /// and retrieve their corresponding documents.
        /// </remarks>
        /// <exception cref="UnauthorizedAccessException">Thrown if the user is not logged in or has invalid authentication.</exception>
        /// <exception cref="Exception">Thrown for unexpected errors during execution.</exception>
        [SwaggerOperation(Summary = "Retrieves a list of document templates.")]
        [HttpGet("list")]
        [Authorize(Roles = "PDAdminGroup")]
        [ProducesResponseType(typeof(Response<IReadOnlyCollection<DocumentTemplateListItemResponseDTO>>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> ListDocumentTemplates()
        {
            // None of these actions catch exceptions except the cabinet update, so service
            // failures leave the action and are handled further up.
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            this.logger.LogInformation("Fetching documents for user {UserName}", userName);

            var documentTemplates = await this.documentTemplateService.ListDocumentTemplates(new BaseRequest(userName));

            // The whole result object is passed as the {Process} value, so the log gets the
            // object's formatted form rather than a count.
            this.logger.LogInformation("Successfully fetched {Process} document templates for user {UserName}", documentTemplates, userName);

            return Ok(documentTemplates);
        }

        /// <summary>
        /// Retrieves a document template by its ID.
        /// </summary>
        /// <param name="templateId">The ID of the document template.</param>
        /// <returns>A task representing the asynchronous operation, yielding an <see cref="IActionResult"/> containing the document template and its list of document template fields.</returns>
        /// <remarks>
        /// This method requires authentication as the JWT token is used to decode the logged-in user.
        /// </remarks>
        /// <exception cref="UnauthorizedAccessException">Thrown when the user is not logged in or has invalid authentication.</exception>
        /// <exception cref="Exception">Thrown when an unexpected error occurs during execution.</exception>
        [SwaggerOperation(Summary = "Retrieves a document template by its ID.")]
        [HttpGet("{templateId:int}")]
        [Authorize(Roles = "PDAdminGroup")]
        [ProducesResponseType(typeof(Response<DocumentTemplateResponseDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetTemplateFields([FromRoute] int templateId)
        {
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            this.logger.LogInformation("Fetching documents for user {UserName}", userName);

            // The template ID comes from the route and is an int by the route constraint; nothing
            // here checks its range before the service call.
            var documentTemplates = await this.documentTemplateService.GetDocumentTemplateDataById(new GetDocumentTemplateRequest(userName, templateId));

            this.logger.LogInformation("Successfully fetched {Process} document templates for user {UserName}", documentTemplates, userName);

            return Ok(documentTemplates);
        }

        /// <summary>
        /// Retrieves the fields of a document template by its ID.
        /// </summary>
        /// <param name="templateId">The ID of the document template.</param>
        /// <returns>A task representing the asynchronous operation, yielding an <see cref="IActionResult"/> containing list of document template fields.</returns>
        /// <remarks>
        /// This method requires authentication as the JWT token is used to decode the logged-in user.
        /// </remarks>
        /// <exception cref="UnauthorizedAccessException">Thrown when the user is not logged in or has invalid authentication.</exception>
        /// <exception cref="Exception">Thrown when an unexpected error occurs during execution.</exception>
        [SwaggerOperation(Summary = "Retrieves the fields of a document template by its ID.")]
        [HttpGet("{templateId:int}/fields")]
        [ProducesResponseType(typeof(Response<DocumentTemplateFieldListResponseDTO>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetDocumentTemplateFieldsById([FromRoute] int templateId)
        {
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            this.logger.LogInformation("Fetching documents for user {UserName}", userName);

            var documentTemplates = await this.documentTemplateService.GetDocumentTemplateFieldsById(new GetDocumentTemplateRequest(userName, templateId));

            this.logger.LogInformation("Successfully fetched {Process} document templates for user {UserName}", documentTemplates, userName);

            return Ok(documentTemplates);
        }

        /// <summary>
        /// Retrieves a limit document templates and available buttons by processId and groupId.
        /// </summary>
        /// <param name="processId">The ID of the process.</param>
        /// <param name="groupId">The ID of the group.</param>
        /// <returns>A task representing the asynchronous operation, yielding an <see cref="IActionResult"/> containing list of document template fields.</returns>
        /// <remarks>
        /// This method requires authentication as the JWT token is used to decode the logged-in user.
        /// </remarks>
        /// <exception cref="UnauthorizedAccessException">Thrown when the user is not logged in or has invalid authentication.</exception>
        /// <exception cref="Exception">Thrown when an unexpected error occurs during execution.</exception>
        [SwaggerOperation(Summary = "Retrieves a limit document templates and available buttons by processId and groupId.")]
        [HttpGet("limitTemplate")]
        [Authorize(Roles = "PDAdminGroup")]
        [ProducesResponseType(typeof(Response<List<DocumentTemplateLimitResponseDTO>>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> GetDocumentTemplateDataById([FromQuery] Guid processId, [FromQuery] Guid groupId)
        {
            // processId and groupId bind from the query; if left out they bind as Guid.Empty and
            // are passed on unchecked.
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            this.logger.LogInformation("Fetching document templates for process {ProcessId} and {GroupId} for user {UserName}", processId, groupId, userName);

            var documentTemplates = await this.documentTemplateService.GetLimitDocumentTemplatesDataById(new GetDocumentLimitTemplatesRequest(userName, processId, groupId));

            // The {processId} placeholder is bound by position to processId and {ProcessCount} to
            // the whole result object, not to a number.
            this.logger.LogInformation("Successfully fetched document templates for {processId} = {ProcessCount}", processId, documentTemplates);

            return Ok(documentTemplates);
        }

        /// <summary>
        /// Creates a new document template.
        /// </summary>
        /// <param name="request">The request containing the document template information.</param>
        /// <returns>A task representing the asynchronous operation, yielding an <see cref="IActionResult"/>.</returns>
        /// <remarks>
        /// This method requires authentication as the JWT token is used to decode the logged-in user.
        /// </remarks>
        /// <exception cref="UnauthorizedAccessException">Thrown when the user is not logged in or has invalid authentication.</exception>
        /// <exception cref="Exception">Thrown when an unexpected error occurs during execution.</exception>

        [SwaggerOperation(Summary = "Creates a new document template.")]
        [HttpPost("create")]
        [Authorize(Roles = "PDAdminGroup")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> CreateDocumentTemplate([FromBody] CreateDocumentTemplateRequest request)
        {
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            this.logger.LogInformation("Creating document template for user {UserName}", userName);

            // The user name is used only for logging; the create request goes to the service
            // without it.
            await this.documentTemplateService.CreateDocumentTemplate(request);

            this.logger.LogInformation("Successfully created document template for user {UserName}", userName);

            return Ok();
        }

        /// <summary>
        /// Updates an existing document cabinet.
        /// </summary>
        /// <param name="request">The request containing updated document cabinet information.</param>
        /// <returns>A task representing the asynchronous operation, yielding an <see cref="IActionResult"/>.</returns>
        /// <remarks>
        /// This method requires authentication as the JWT token is used to decode the logged-in user.
        /// </remarks>
        /// <exception cref="UnauthorizedAccessException">Thrown when the user is not logged in or has invalid authentication.</exception>
        /// <exception cref="Exception">Thrown when an unexpected error occurs during execution.</exception>
        [SwaggerOperation(Summary = "Updates an existing document cabinet.")]
        [HttpPut("update-cabinet")]
        [Authorize(Roles = "PDAdminGroup")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> UpdateDocumentCabinet([FromBody] UpdateDocumentTemplateRequest request)
        {
            // The user check runs outside the try, so an empty user name gives back authResult
            // before anything is logged as an error.
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            this.logger.LogInformation("Updating document cabinet for user {UserName}", userName);

            try
            {
                // As with create, the service gets only the request; the user name serves the
                // logs.
                await this.documentTemplateService.UpdateDocumentCabinet(request);

                this.logger.LogInformation("Successfully updated document cabinet for user {UserName}", userName);

                return Ok();
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "Error updating document cabinet for user {UserName}", userName);

                return StatusCode(StatusCodes.Status500InternalServerError, "Internal server error");
            }
        }
    }
}
