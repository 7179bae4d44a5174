using DORBENO.Core.Exceptions;
using Microsoft.AspNetCore.Http;
using System.Text.Json;

namespace DORBENO.Api.Middleware
{

    /// <summary>
    /// Middleware for handling exceptions in the application.
    /// </summary>
    public class ExceptionMiddleware
    {
        private readonly RequestDelegate _next;

        /// <summary>
        /// Initializes a new instance of the <see cref="ExceptionMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next middleware in the pipeline.</param>
        public ExceptionMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// Invokes the middleware to handle exceptions.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        public async Task InvokeAsync(HttpContext context)
        {
            try
            {
                // Exceptions thrown by any later middleware or endpoint are caught here, so this
                // has to be registered before them to cover them.
                await _next.Invoke(context);
            }
            catch (Exception ex)
            {
                await HandleExceptionAsync(context, ex);
            }
        }

        /// <summary>
        /// Handles the exception and writes the response.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        /// <param name="exception">The exception to handle.</param>
        private Task HandleExceptionAsync(HttpContext context, Exception exception)
        {
            context.Response.ContentType = "application/json";
            // Only NotFoundException and ForbiddenAccessException have their own mapping; every
            // other exception type is an internal server error.
            context.Response.StatusCode = exception switch
            {
                NotFoundException => StatusCodes.Status404NotFound,
                ForbiddenAccessException => StatusCodes.Status403Forbidden,
                _ => StatusCodes.Status500InternalServerError
            };

            // The response body holds the status code and the exception message, for example
            // {"StatusCode":403,"Message":"..."}.
            var errorResponse = new { context.Response.StatusCode, exception.Message };

            // If the response has already started, the status code and content type can no longer
            // be changed.
            return context.Response.WriteAsync(JsonSerializer.Serialize(errorResponse), context.RequestAborted);
        }
    }
}
