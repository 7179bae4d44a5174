/*
 * Signs a user in by checking the user name and password against the directory service, then finds
 * or creates the matching user row by e-mail and issues tokens. IssueTokensAsync is the one place
 * tokens come from. It stores a fresh random refresh token with its expiry, then builds a signed
 * JWT whose roles are the user's directory groups. A refresh call swaps a matching, unexpired
 * refresh token for a new pair, so each refresh token works once. Logging out clears the stored
 * token, so later refreshes fail.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Text;
using DORBENO.Core.DTO;
using DORBENO.Core.Entities;
using DORBENO.Core.Enums;
using DORBENO.Core.Ldap;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Configuration;
using DORBENO.Core.Models.Request;
using DORBENO.Core.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.IdentityModel.Tokens;

namespace DORBENO.Services;

/// <summary>
/// Signs users in against the directory and issues JWT access tokens and refresh tokens.
/// </summary>
public class AuthenticationService(
    DorbenoDbContext context,
    ILdapService ldapService,
    IOptions<JwtOptions> jwtOptions,
    ILogger<AuthenticationService> logger) : IAuthenticationService
{
    /// <summary>
    /// The options value is read once per service instance.
    /// </summary>
    private readonly JwtOptions _jwtOptions = jwtOptions.Value;

    /// <inheritdoc />
    public async Task<CodeResponse<LogInResponseDto>> Login(LogInCredentials logInCredentials)
    {
        // Blank credentials are refused before the directory is contacted.
        if (string.IsNullOrWhiteSpace(logInCredentials.UserName) || string.IsNullOrWhiteSpace(logInCredentials.Password))
        {
            return CodeResponse<LogInResponseDto>.Fail(ResponseCode.BadRequest, "User name and password are required.");
        }

        var ldapUser = await ldapService.AuthenticateAsync(logInCredentials.UserName, logInCredentials.Password);
        if (ldapUser == null)
        {
            // The warning records only the user name, never the password.
            logger.LogWarning("Failed login for user {UserName}", logInCredentials.UserName);
            return CodeResponse<LogInResponseDto>.Fail(ResponseCode.Unauthorized, "Invalid user name or password.");
        }

        // Users are matched by the e-mail the directory returns, not by the user name as typed.
        var user = await context.Users.FirstOrDefaultAsync(u => u.Email == ldapUser.Email);
        if (user == null)
        {
            // A first login creates the user row; it is stored together with the new refresh token
            // by the save in IssueTokensAsync.
            user = new User { Email = ldapUser.Email };
            context.Users.Add(user);
        }
        // The stored user name is overwritten from the directory on every login.
        user.UserName = ldapUser.UserName;

        return CodeResponse<LogInResponseDto>.Ok(await IssueTokensAsync(user));
    }

    /// <inheritdoc />
    public async Task<CodeResponse<LogInResponseDto>> RefreshTokenAsync(RefreshTokenRequest refreshTokenRequest)
    {
        var user = await context.Users.FindAsync(refreshTokenRequest.UserId);
        // An unknown user, an empty token, a token that doesn't match and an expired one all give
        // the same Unauthorized answer, so the caller cannot tell which check failed.
        if (user == null
            || string.IsNullOrEmpty(refreshTokenRequest.RefreshToken)
            || user.RefreshToken != refreshTokenRequest.RefreshToken
            || user.RefreshTokenExpiresAt < DateTime.UtcNow)
        {
            return CodeResponse<LogInResponseDto>.Fail(ResponseCode.Unauthorized, "Invalid or expired refresh token.");
        }

        // Issuing overwrites the stored refresh token, so the one just presented stops matching.
        return CodeResponse<LogInResponseDto>.Ok(await IssueTokensAsync(user));
    }

    /// <inheritdoc />
    public async Task<CodeResponse<LogOutResponseDto>> LogOut(LogOutRequest logOutRequest)
    {
        var user = await context.Users.FindAsync(logOutRequest.UserId);
        if (user == null)
        {
            return CodeResponse<LogOutResponseDto>.Fail(ResponseCode.NotFound, $"User {logOutRequest.UserId} not found.");
        }

        // Clearing the token and its expiry makes any refresh for this user fail until the next
        // login.
        user.RefreshToken = null;
        user.RefreshTokenExpiresAt = null;
        await context.SaveChangesAsync();
        return CodeResponse<LogOutResponseDto>.Ok(new LogOutResponseDto { UserId = user.Id });
    }

    /// <summary>
    /// Stores a new refresh token for the user and builds the access token from their directory groups.
    /// </summary>
    private async Task<LogInResponseDto> IssueTokensAsync(User user)
    {
        // 64 random bytes encode to an 88-character Base64 string.
        user.RefreshToken = Convert.ToBase64String(RandomNumberGenerator.GetBytes(64));
        // For example, RefreshTokenExpirationDays of 7 makes the token expire seven days from now.
        user.RefreshTokenExpiresAt = DateTime.UtcNow.AddDays(_jwtOptions.RefreshTokenExpirationDays);
        // Saved before the claims are built, so a user added at login already has its generated Id
        // when it goes into the Sub claim and the response.
        await context.SaveChangesAsync();

        var claims = new List<Claim>
        {
            new(JwtRegisteredClaimNames.Sub, user.Id.ToString()),
            new(JwtRegisteredClaimNames.Email, user.Email),
            new(ClaimTypes.Name, user.UserName)
        };
        // Groups are fetched each time tokens are issued, so a group change in the directory shows
        // up in the next access token as a changed Role claim.
        var groups = await ldapService.GetUserGroupsAsync(user.Email);
        claims.AddRange(groups.Select(g => new Claim(ClaimTypes.Role, g.Name)));

        // The token lasts AccessTokenExpirationMinutes (for example, 30 gives 30 minutes). It is
        // signed with HMAC-SHA256 over the UTF-8 bytes of SecretKey, so validation needs the same
        // key, issuer and audience.
        var token = new JwtSecurityToken(
            _jwtOptions.Issuer,
            _jwtOptions.Audience,
            claims,
            expires: DateTime.UtcNow.AddMinutes(_jwtOptions.AccessTokenExpirationMinutes),
            signingCredentials: new SigningCredentials(
                new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_jwtOptions.SecretKey)), SecurityAlgorithms.HmacSha256));

        return new LogInResponseDto
        {
            UserId = user.Id,
            UserName = user.UserName,
            Email = user.Email,
            AccessToken = new JwtSecurityTokenHandler().WriteToken(token),
            RefreshToken = user.RefreshToken
        };
    }
}
