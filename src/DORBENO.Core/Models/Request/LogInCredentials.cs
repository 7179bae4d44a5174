namespace DORBENO.Core.Models.Request;

/// <summary>
/// The credentials a user signs in with.
/// </summary>
public class LogInCredentials
{
    public string? UserName { get; set; }

    public string? Password { get; set; }
}
