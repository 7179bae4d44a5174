/*
 * Signs a batch of work items on behalf of the authenticated caller. The action takes the user
 * name from the token, passes it alongside the body to SignWorkItemList, and lets ResponseMapper
 * turn the service result into the HTTP reply.
 */
using DORBENO.Api.Helpers;
using DORBENO.Api.OptionsSetup;
using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Swashbuckle.AspNetCore.Annotations;

namespace DORBENO.Api.Controllers;

[Authorize]
[Route("api/[controller]")]
[ApiController]

public class SignatureController(ISignatureService signatureService, ILogger<WorkItemController> logger) : ControllerBase
{
    /// <summary>
    /// Sign list of workitems.
    /// </summary>
    /// <param name="signRequest">WorkItem sign request.</param>
    [HttpPost("sign-workitem-list")]
    [SwaggerOperation(Summary = "Sign list of workitems.")]
    [ProducesResponseType(typeof(CodeResponse<SignatureResponseDTO>), StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    [ProducesResponseType(StatusCodes.Status401Unauthorized)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    [ProducesResponseType(StatusCodes.Status409Conflict)]
    public async Task<IActionResult> SignWorkitems([FromBody] SignWorkitemListRequest signRequest)
    {
        // If no name is found, the result prepared by the helper is returned before the service is
        // touched.
        var userName = JwtTokenHelper.GetUserName(HttpContext, logger, out var actionResult);
        if (string.IsNullOrEmpty(userName))
        {
            return actionResult!;
        }
        try
        {
            var response = await signatureService.SignWorkItemList(signRequest, userName);
            return ResponseMapper<SignatureResponseDTO>.MapServiceResponse(response);
        }
        catch (Exception ex)
        {
            logger.LogError(ex, "An error occurred while signing list of workitems");
            // Any exception from signing or mapping is logged and reported as 400 with a fixed
            // message, not as 500.
            return BadRequest("An error occurred while signing list of workitems.");
        }
    }

}
