namespace DORBENO.Core.DTO;

/// <summary>
/// Which work items of a sign request were signed and which were not.
/// </summary>
public class SignatureResponseDTO
{
    public List<int> SignedWorkItemIds { get; set; } = [];

    public List<int> NotSignedWorkItemIds { get; set; } = [];
}
