namespace DORBENO.Core.Ldap.Models;

/// <summary>
/// A group of the sign-in directory.
/// </summary>
public class LdapGroup
{
    public string Name { get; set; } = string.Empty;

    public Guid Guid { get; set; }
}
