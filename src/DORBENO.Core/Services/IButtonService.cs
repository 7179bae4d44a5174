using DORBENO.Core.DTO;
using DORBENO.Core.Models;
using DORBENO.Core.Models.Request;

namespace DORBENO.Core.Services;

/// <summary>
/// Lists the buttons (manual connections) a user may use to forward work items.
/// </summary>
public interface IButtonService
{
    /// <summary>
    /// Lists the manual connections out of a queue on which the user holds Forward.
    /// </summary>
    Task<CodeResponse<List<ButtonListItemDTO>>> ListButtons(ButtonRequest request);
}
