using DORBENO.Api.OptionsSetup;
using DORBENO.Core.DTO;
using DORBENO.Core.Exceptions;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;
using System.Net;

namespace DORBENO.Api.Controllers
{
    /// <summary>
    /// Controller for managing documents.
    /// </summary>
    [Authorize]
    [Route("api/[controller]")]
    [ApiController]
    public class DocumentController : ControllerBase
    {
        private readonly IDocumentService documentService;
        private readonly ILogger<DocumentController> logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="DocumentController"/> class.
        /// </summary>
        /// <param name="documentService">The document service used to manage documents.</param>
        /// <param name="logger">The logger instance for logging controller activities.</param>
        public DocumentController(
            IDocumentService documentService,
            ILogger<DocumentController> logger)
        {
            this.documentService = documentService;
            this.logger = logger;
        }

        /// <summary>
        /// Gets a list of document fields.
        /// </summary>
        /// <param name="workItemReferenceId">The reference id of the current instance (existing work item ID or Created Doc's reference GUID ID).</param>
        /// <returns>A list of document fields.</returns>
        [SwaggerOperation(Summary = "Retrieves a list of document fields based on the specified work item reference ID.")]
        [HttpGet("list")]
        [ProducesResponseType(typeof(Response<List<DocumentListItemDTO>>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status409Conflict)]
        public async Task<IActionResult> ListDocumentFields(
            [FromQuery] int workItemReferenceId,
            [FromQuery] bool includingDocumentContent)
        {
            // Errors become HTTP answers: NotFoundException turns into 400 with its message,
            // InvalidOperationException into 409 with the message as "type", and anything else is
            // logged and turns into a generic 400.
            try
            {
                // An empty or null user name means the token gave no usable identity; authResult
                // then holds the response to send back instead of calling the service.
                var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
                if (string.IsNullOrEmpty(userName))
                {
                    return authResult;
                }

                // workItemReferenceId and includingDocumentContent come from the query string, so
                // leaving them out binds 0 and false and still reaches the service.
                return Ok(await this.documentService.ListDocumentFields(new DocumentsRequest(userName, workItemReferenceId, includingDocumentContent)));
            }
            catch (NotFoundException ex)
            {
                return BadRequest(ex.Message);
            }
            catch (InvalidOperationException ex)
            {
                return Conflict(new { type = ex.Message });
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "An error occurred while retrieving document fields for WorkItemReferenceId {WorkItemReferenceId}", workItemReferenceId);
                return BadRequest("An error occurred while retrieving document fields.");
            }
        }

        /// <summary>
        /// Gets the content of a document.
        /// </summary>
        /// <param name="documentId">The document ID whose content needs to be retrieved .</param>
        /// <returns>The document with its content.</returns>
        [SwaggerOperation(Summary = "Retrieves the content of a specific document.")]
        [HttpGet("{documentId:int}")]
        [ProducesResponseType(typeof(DocumentDTO), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status409Conflict)]
        public async Task<IActionResult> GetDocumentContent(
            [FromRoute] int documentId)
        {
            // Unlike the list endpoint, a NotFoundException here is rethrown, so the exception
            // middleware answers it with the declared 404.
            try
            {
                var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
                if (string.IsNullOrEmpty(userName))
                {
                    return authResult;
                }

                // The request pairs the document ID with the caller's user name, so the service
                // sees who is asking for every read.
                return Ok(await this.documentService.GetDocument(new DocumentRequest(documentId, userName)));
            }
            catch (InvalidOperationException ex)
            {
                return Conflict(new { type = ex.Message });
            }
            catch (NotFoundException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "An error occurred while retrieving document content for DocumentId {DocumentId}", documentId);
                return BadRequest("An error occurred while retrieving document content.");
            }
        }

        /// <summary>
        /// Updates the name of an existing document.
        /// </summary>
        /// <remarks>
        /// This endpoint is triggered when a document name is updated
        /// </remarks>
        [SwaggerOperation(Summary = "Renames a specific document.")]
        [HttpPatch("rename")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [ProducesResponseType(StatusCodes.Status409Conflict)]
        public async Task<IActionResult> UpdateDocumentName([FromBody] RenameDocumentRequest request)
        {
            // There is no try block here, so anything the service throws leaves this action and is
            // handled further up the pipeline.
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            var documentResponse = await this.documentService.RenameDocument(userName, request);

            // Any status other than 200 in the service response, not only a missing document, is
            // turned into the same 400 naming the document ID.
            if (documentResponse.Code != HttpStatusCode.OK)
            {
                return BadRequest($"Document {request.DocumentId} could not be updated.");
            }

            return Ok(documentResponse);
        }

        /// <summary>
        /// Updates the content of an existing document.
        /// </summary>
        /// <remarks>
        /// This endpoint is triggered when a document content is updated
        /// </remarks>
        [SwaggerOperation(Summary = "Updates the content of a specific document.")]
        [HttpPut("update-doc-content")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [ProducesResponseType(StatusCodes.Status409Conflict)]

        public async Task<IActionResult> UpdateDocumentContent([FromBody] UpdateDocumentContentRequest request)
        {
            // As with rename, exceptions from the service are not caught here and leave the
            // action.
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            var documentResponse = await this.documentService.UpdateDocumentContent(userName, request);

            // A non-OK code from the service becomes a 400 and the service's own response body is
            // dropped.
            if (documentResponse.Code != HttpStatusCode.OK)
            {
                return BadRequest($"Document {request.DocumentId} could not be updated.");
            }

            return Ok(documentResponse);
        }

        /// <summary>
        /// Updates the fields of an existing document.
        /// </summary>
        /// <remarks>
        /// This endpoint is triggered when a document field is updated.
        /// </remarks>
        [SwaggerOperation(Summary = "Updates the fields of a specific document.")]
        [HttpPut("update-doc-fields")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status401Unauthorized)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [ProducesResponseType(StatusCodes.Status409Conflict)]
        public async Task<IActionResult> UpdateDocumentField([FromBody] UpdateDocumentFieldListRequest request)
        {
            try
            {
                var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
                if (string.IsNullOrEmpty(userName))
                {
                    return authResult;
                }

                // The service returns nothing to inspect, so success is assumed unless it throws.
                await this.documentService.UpdateDocumentFields(userName, request);
                return Ok();
            }
            catch (InvalidOperationException ex)
            {
                return Conflict(new { type = ex.Message });
            }
            catch (Exception ex)
            {
                // request.DocumentId is read inside the catch; if the body did not bind and
                // request is null, this line throws again.
                this.logger.LogError(ex, "An error occurred while updating document fields for DocumentId {DocumentId}", request.DocumentId);
                return BadRequest("An error occurred while updating document fields.");
            }
        }

        /// <summary>
        /// Deletes or marks a document as deleted based on the <paramref name="permanently"/> flag.
        /// </summary>
        /// <remarks>
        /// If <paramref name="permanently"/> is set to <c>true</c>, the document will be permanently deleted from the system.
        /// If set to <c>false</c>, the document will be marked as deleted but remain in the system for potential recovery.
        /// </remarks>
        [SwaggerOperation(Summary = "Deletes or marks a document as deleted based on the `permanently` flag.")]
        [HttpDelete]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [ProducesResponseType(StatusCodes.Status404NotFound)]
        [ProducesResponseType(StatusCodes.Status409Conflict)]
        public async Task<IActionResult> DeleteDocument([FromQuery] int documentId, [FromQuery] bool permanently)
        {
            try
            {
                // IDs of zero or below are refused before the token is read, so such a request
                // gets 400 even when no user name can be found.
                if (documentId <= 0)
                {
                    this.logger.LogWarning("Invalid documentId provided: {DocumentId}", documentId);
                    return BadRequest("Document ID must be greater than 0.");
                }

                var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
                if (string.IsNullOrEmpty(userName))
                {
                    return authResult;
                }

                var deletedDocumentResult = await this.documentService.DeleteDocument(userName, documentId, permanently);

                // A result with Success false is reported as 404, whatever the reason the service
                // gave for failing.
                if (!deletedDocumentResult.Success)
                {
                    return NotFound($"Document with ID {documentId} not found.");
                }

                return Ok(deletedDocumentResult);
            }
            catch (ForbiddenAccessException)
            {

                throw;
            }
            catch (InvalidOperationException ex)
            {
                // Order matters: this catch must stay ahead of catch (Exception) or conflicts
                // would fall into the generic 400.
                return Conflict(new { type = ex.Message });
            }
            catch (NotFoundException)
            {
                throw;
            }
            catch (Exception ex)
            {
                this.logger.LogError(ex, "An error occurred while deleting document with ID {DocumentId}", documentId);
                return BadRequest("An error occurred while deleting document.");
            }
        }

        /// <summary>
        /// Adds a new document.
        /// </summary>
        /// <remarks>
        /// This endpoint is triggered when a new document is added.
        /// </remarks>
        [SwaggerOperation(Summary = "Adds a new document to the system.")]
        [HttpPost("add-document")]
        [ProducesResponseType(StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status403Forbidden)]
        [DisableRequestSizeLimit]
        public async Task<IActionResult> AddDocument([FromBody] AddDocumentRequest documentRequest)
        {
            // The request size limit is lifted for this action, so a large document body reaches
            // the service in full; no try block, so exceptions leave the action.
            var userName = JwtTokenHelper.GetUserName(HttpContext, this.logger, out var authResult);
            if (string.IsNullOrEmpty(userName))
            {
                return authResult;
            }

            var documentResponse = await this.documentService.AddDocument(userName, documentRequest);

            if (!documentResponse.Success)
            {
                // The name from the request is echoed into the message; if it is null the text
                // reads "Document  could not be added."
                return BadRequest("Document " + documentRequest.DocumentName + " could not be added.");
            }

            return Ok(documentResponse);
        }
    }
}
