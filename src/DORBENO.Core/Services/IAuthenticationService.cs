using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Signs users in and out and rotates their tokens.
/// </summary>
public interface IAuthenticationService
{
    /// <summary>
    /// Checks the credentials against the directory and issues an access and a refresh token.
    /// </summary>
    Task<CodeResponse<LogInResponseDto>> Login(LogInCredentials logInCredentials);

    /// <summary>
    /// Exchanges a valid refresh token for a new token pair.
    /// </summary>
    Task<CodeResponse<LogInResponseDto>> RefreshTokenAsync(RefreshTokenRequest refreshTokenRequest);

    /// <summary>
    /// Invalidates the user's refresh token.
    /// </summary>
    Task<CodeResponse<LogOutResponseDto>> LogOut(LogOutRequest logOutRequest);
}
