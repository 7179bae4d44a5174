namespace DORBENO.Core.Models.Request;

/// <summary>
/// Lists the processes the user may view.
/// </summary>
public record ListProcessRequest : BaseRequest
{
    /// <param name="userName">The user's email.</param>
    /// <param name="latestVersion">Whether to keep only the highest version of each process.</param>
    public ListProcessRequest(string userName, bool latestVersion = false) : base(userName) => LatestVersion = latestVersion;

    /// <summary>Whether to keep only the highest version of each process.</summary>
    public bool LatestVersion { get; }
}
