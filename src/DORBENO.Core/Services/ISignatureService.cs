using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Signs work items.
/// </summary>
public interface ISignatureService
{
    /// <summary>
    /// Signs the listed work items that lie in a queue where the user holds Sign and that no other user has locked.
    /// </summary>
    Task<CodeResponse<SignatureResponseDTO>> SignWorkItemList(SignWorkitemListRequest request, string userName);
}
