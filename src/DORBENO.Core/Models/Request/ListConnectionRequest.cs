using DORBENO.Core.Enums;

namespace DORBENO.Core.Models.Request;

/// <summary>
/// Lists the connections of one type in the processes the user may view.
/// </summary>
/// <param name="UserName">The user's email.</param>
/// <param name="ConnectionType">The connection type.</param>
public record ListConnectionRequest(string UserName, ATConnectionType ConnectionType) : BaseRequest(UserName);
