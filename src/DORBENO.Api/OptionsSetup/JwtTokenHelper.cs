using DORBENO.Core.Exceptions;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Logging;
using System.IdentityModel.Tokens.Jwt;

namespace DORBENO.Api.OptionsSetup;

/// <summary>
/// Helper class for handling JWT token operations.
/// </summary>
internal static class JwtTokenHelper
{
    /// <summary>
    /// Extracts the user email from the JWT token in the request header.
    /// </summary>
    /// <param name="context">The HTTP context.</param>
    /// <param name="logger">The logger instance.</param>
    /// <param name="actionResult">The action result if an error occurs.</param>
    /// <returns>The user email or null if not found.</returns>
    internal static string? GetUserName(HttpContext context, ILogger logger, out IActionResult? actionResult)
    {
        // Only InvalidTokenException is turned into a 401 here; a malformed token makes
        // ReadJwtToken throw a different exception, which escapes to the caller.
        try
        {
            var userEmail = GetUserEmailFromToken(context);
            actionResult = null;
            return userEmail;
        }
        catch (InvalidTokenException ex)
        {
            logger.LogError(ex, "Error retrieving user email from token");
            // Callers return this result whenever the method returns null, so it is set on every
            // null path.
            actionResult = new UnauthorizedObjectResult(new { Error = "Invalid or missing token", Details = ex.Message });
            return null;
        }
    }

    /// <summary>
    /// Extracts the user email from the JWT token in the request header.
    /// </summary>
    /// <param name="httpContext">The HTTP context.</param>
    /// <returns>The user email.</returns>
    /// <exception cref="InvalidTokenException">Thrown when email claim is not found in token.</exception>
    internal static string GetUserEmailFromToken(HttpContext httpContext)
    {
        // Strips the "Bearer " prefix by plain replacement; an empty header yields an empty
        // string, which ReadJwtToken cannot parse.
        var token = httpContext.Request.Headers.Authorization.ToString().Replace("Bearer ", string.Empty);
        var handler = new JwtSecurityTokenHandler();
        // ReadJwtToken only parses the token and does not check its signature or lifetime; that
        // check is left to the bearer authentication handler.
        var jwtToken = handler.ReadJwtToken(token);
        // Takes the first claim whose type is exactly "email"; any further email claims are
        // ignored.
        var emailClaim = jwtToken.Claims.FirstOrDefault(claim => claim.Type == "email");
        var email = emailClaim?.Value; 
        if (email == null)
        {
            throw new InvalidTokenException("Email claim not found in token.");
        }
        return email;
    }
}
