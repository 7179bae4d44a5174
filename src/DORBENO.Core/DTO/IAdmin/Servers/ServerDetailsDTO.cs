namespace DORBENO.Core.DTO.IAdmin.Servers;

/// <summary>
/// A server on which the scheduler service runs tasks.
/// </summary>
public class ServerDetailsDTO : CreateServerRequestDTO
{
    public DateTime CreatedAt { get; set; }

    public DateTime UpdatedAt { get; set; }
}
