namespace DORBENO.Core.DTO.IAdmin.Servers;

/// <summary>
/// A new server, keyed by its host name.
/// </summary>
public class CreateServerRequestDTO : UpdateServerRequestDTO
{
    public string HostName { get; set; } = string.Empty;
}
