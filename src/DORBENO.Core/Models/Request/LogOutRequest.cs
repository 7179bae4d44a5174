namespace DORBENO.Core.Models.Request;

/// <summary>
/// Signs a user out, invalidating their refresh token.
/// </summary>
public class LogOutRequest
{
    public int UserId { get; set; }
}
