namespace DORBENO.Core.Models.Request;

/// <summary>
/// Asks for a new token pair in exchange for a refresh token.
/// </summary>
public class RefreshTokenRequest
{
    public int UserId { get; set; }

    public string? RefreshToken { get; set; }
}
