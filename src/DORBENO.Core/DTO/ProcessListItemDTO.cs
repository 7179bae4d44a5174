namespace DORBENO.Core.DTO;

/// <summary>
/// One process version in the process list.
/// </summary>
public record ProcessListItemDTO(int Id, Guid ProcessGuid, string Name, int Version);
