namespace DORBENO.Core.DTO;

/// <summary>
/// The signed-in user and their access and refresh tokens.
/// </summary>
public class LogInResponseDto
{
    public int UserId { get; set; }

    public string UserName { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public string AccessToken { get; set; } = string.Empty;

    public string RefreshToken { get; set; } = string.Empty;
}
