namespace DORBENO.Core.Entities;

/// <summary>
/// A signed-in user and the refresh token issued to them.
/// </summary>
public class User
{
    public int Id { get; set; }

    public string UserName { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public string? RefreshToken { get; set; }

    public DateTime? RefreshTokenExpiresAt { get; set; }
}
