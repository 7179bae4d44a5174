namespace DORBENO.Core.Models.Request;

/// <summary>
/// A request made on behalf of a signed-in user.
/// </summary>
/// <param name="UserName">The user's email, taken from the access token.</param>
public record BaseRequest(string UserName);
