using Microsoft.AspNetCore.Http;
using Serilog.Context;

namespace DORBENO.Api.Middleware
{
    /// <summary>
    /// Middleware for adding request-specific context to the logging framework.
    /// </summary>
    public class RequestLogContextMiddleware
    {
        private readonly RequestDelegate _next;

        /// <summary>
        /// Initializes a new instance of the <see cref="RequestLogContextMiddleware"/> class.
        /// </summary>
        /// <param name="next">The next middleware in the pipeline.</param>
        public RequestLogContextMiddleware(RequestDelegate next)
        {
            _next = next;
        }

        /// <summary>
        /// Invokes the middleware to add request-specific context to the logging framework.
        /// </summary>
        /// <param name="context">The HTTP context.</param>
        public async Task Invoke(HttpContext context)
        {
            // Reuses the caller's correlation id when the header is present and otherwise creates
            // a new GUID, so every response carries one.
            var correlationId = context.Request.Headers["X-Correlation-ID"].FirstOrDefault() ?? Guid.NewGuid().ToString();

            // Echoes the id back so a client can match its request to the server logs.
            context.Response.Headers.Append("X-Correlation-ID", correlationId);

            using (LogContext.PushProperty("CorrelationId", correlationId))
            {
                // The rest of the pipeline is awaited inside the using, so the property stays on
                // every log line of the request.
                await _next(context);
            }
        }
    }
}
