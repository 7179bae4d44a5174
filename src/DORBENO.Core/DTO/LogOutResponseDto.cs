namespace DORBENO.Core.DTO;

/// <summary>
/// The user who was signed out.
/// </summary>
public class LogOutResponseDto
{
    public int UserId { get; set; }
}
