using DORBENO.Core.Ldap.Models;

namespace DORBENO.Core.Ldap;

/// <summary>
/// The sign-in directory: checks credentials and answers group membership.
/// </summary>
public interface ILdapService
{
    /// <summary>
    /// Checks the credentials of a user.
    /// </summary>
    /// <returns>The directory user, or null when the user name or password is wrong.</returns>
    Task<LdapUser?> AuthenticateAsync(string userName, string password);

    /// <summary>
    /// Lists the directory groups of the user with the given email.
    /// </summary>
    Task<List<LdapGroup>> GetUserGroupsAsync(string email);
}
