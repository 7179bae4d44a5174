namespace DORBENO.Core.Ldap.Models;

/// <summary>
/// A user of the sign-in directory.
/// </summary>
public class LdapUser
{
    public string UserName { get; set; } = string.Empty;

    public string Email { get; set; } = string.Empty;

    public string DisplayName { get; set; } = string.Empty;

    public List<LdapGroup> Groups { get; set; } = new();
}
