namespace DORBENO.Core.DTO.IAdmin.Servers;

/// <summary>
/// The new fields of an existing server.
/// </summary>
public class UpdateServerRequestDTO
{
    public string? Description { get; set; }

    public bool IsActive { get; set; }
}
