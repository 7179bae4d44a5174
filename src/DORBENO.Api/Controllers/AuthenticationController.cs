using Microsoft.AspNetCore.Mvc;
using System;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Swashbuckle.AspNetCore.Annotations;
using DORBENO.Core.Models;
using DORBENO.Core.Exceptions;
using DORBENO.Api.Helpers;
using DORBENO.Core.DTO;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Logging;

namespace DORBENO.Api.Controllers
{
    /// <summary>
    /// Controller for handling authentication operations including login, token refresh, and logout.
    /// </summary>
    [Route("api/[controller]")]
    [ApiController]
    public class AuthenticationController : ControllerBase
    {
        /// <summary>
        /// Assigned only in the constructor.
        /// </summary>
        private IAuthenticationService _authenticationService;
        private ILogger<AuthenticationController> _logger;

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthenticationController"/> class.
        /// </summary>
        /// <param name="authenticationService">The authentication service.</param>
        /// <param name="logger">The logger instance.</param>
        public AuthenticationController(IAuthenticationService authenticationService, ILogger<AuthenticationController> logger)
        {
            _authenticationService = authenticationService;            
            _logger = logger;
        }

        /// <summary>
        /// Authenticates a user and returns access and refresh tokens.
        /// </summary>
        /// <param name="logInCredentials">The user credentials.</param>
        /// <returns>An ActionResult containing the authentication response.</returns>
        [HttpPost("login")]
        [SwaggerOperation(Summary = "Retrieves folder fields for a given work item reference ID.")]
        [ProducesResponseType(typeof(CodeResponse<LogInResponseDto>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> Login([FromBody] LogInCredentials logInCredentials)
        {
            // The user name is logged before authentication, so failed attempts also leave a
            // record.
            _logger.LogInformation("Login attempt for user {Username}", logInCredentials.UserName);
            // The service's response code picks the HTTP status, so a failed login comes back as a
            // 401 or 400 rather than as an exception.
            var response = await _authenticationService.Login(logInCredentials);
            return ResponseMapper<LogInResponseDto>.MapServiceResponse(response);
        }

        /// <summary>
        /// Refreshes the authentication token.
        /// </summary>
        /// <param name="refreshTokenRequest">The refresh token request containing user ID and refresh token.</param>
        /// <returns>An ActionResult containing the new authentication response.</returns>
        [HttpPost("refresh")]
        [Authorize]
        [SwaggerOperation(Summary = "Refreshes the authentication token.")]
        [ProducesResponseType(typeof(CodeResponse<LogInResponseDto>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status400BadRequest)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> RefreshToken([FromBody] RefreshTokenRequest refreshTokenRequest)
        {
            // The endpoint requires a bearer token that is still valid, so the caller needs a
            // working access token in addition to the refresh token in the body.
            var response = await _authenticationService.RefreshTokenAsync(refreshTokenRequest);
            return ResponseMapper<LogInResponseDto>.MapServiceResponse(response);
        }

        /// <summary>
        /// Logs out a user and invalidates their refresh token.
        /// </summary>
        /// <param name="logOutRequest">The logout request containing the user ID.</param>
        /// <returns>An ActionResult containing the logout response.</returns>
        [HttpPost("logout")]
        [Authorize]
        [SwaggerOperation(Summary = "Logs out the user and invalidates the refresh token.")]
        [ProducesResponseType(typeof(CodeResponse<LogOutResponseDto>), StatusCodes.Status200OK)]
        [ProducesResponseType(StatusCodes.Status500InternalServerError)]
        public async Task<IActionResult> Logout([FromBody] LogOutRequest logOutRequest)
        {
            // Which user's refresh token is invalidated follows the request body and the service;
            // this controller does not compare it with the token's identity.
            var response = await _authenticationService.LogOut(logOutRequest);
            return ResponseMapper<LogOutResponseDto>.MapServiceResponse(response);
        }
    }
}
