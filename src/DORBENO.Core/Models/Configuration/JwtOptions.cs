namespace DORBENO.Core.Models.Configuration;

/// <summary>
/// Settings of the issued JSON Web Tokens, bound from the "JwtOptions" configuration section.
/// </summary>
public class JwtOptions
{
    public string Issuer { get; set; } = string.Empty;

    public string Audience { get; set; } = string.Empty;

    public string SecretKey { get; set; } = string.Empty;

    public int AccessTokenExpirationMinutes { get; set; } = 60;

    public int RefreshTokenExpirationDays { get; set; } = 7;
}
