using DORBENO.Core.Enums;
using DORBENO.Core.Models;
using Microsoft.AspNetCore.Mvc;

namespace DORBENO.Api.Helpers
{
    /// <summary>
    /// Helper class for mapping service responses to HTTP responses.
    /// </summary>
    /// <typeparam name="T">The type of the response model.</typeparam>
    internal static class ResponseMapper<T>
    {
        /// <summary>
        /// Maps the service response to an appropriate HTTP response.
        /// </summary>
        internal static IActionResult MapServiceResponse(CodeResponse<T> response)
        {
            // Only Success returns the model; every other code returns just the message wrapped in
            // an Error object.
            return response.Code switch
            {
                ResponseCode.Success => new OkObjectResult(response.ResponseModel),
                ResponseCode.Unauthorized => new UnauthorizedObjectResult(new { Error = response.Message }),
                ResponseCode.NotFound => new NotFoundObjectResult(new { Error = response.Message }),
                ResponseCode.BadRequest => new BadRequestObjectResult(new { Error = response.Message }),
                ResponseCode.ResourceConflict => new ConflictObjectResult(new { Error = response.Message }),
                _ => new ObjectResult(new { Error = response.Message }) { StatusCode = StatusCodes.Status500InternalServerError }
            };
        }
    }
}
