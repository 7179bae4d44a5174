// Stand-in for the sign-in directory (an LDAP / Active Directory server in production), which is
// not rebuilt here. Users, their passwords and their groups come from the JSON file named by
// the "LdapStub:FilePath" setting (stubs/directory.json).
using System.Text.Json;
using DORBENO.Core.Ldap;
using DORBENO.Core.Ldap.Models;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;

namespace DORBENO.Stubs;

/// <summary>
/// A directory read from a JSON file of groups and users.
/// </summary>
public class JsonLdapService : ILdapService
{
    private readonly DirectoryFile _directory;

    public JsonLdapService(IConfiguration configuration, IHostEnvironment environment)
    {
        var path = Path.Combine(environment.ContentRootPath, configuration["LdapStub:FilePath"] ?? "stubs/directory.json");
        _directory = JsonSerializer.Deserialize<DirectoryFile>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web))
            ?? new DirectoryFile();
    }

    /// <inheritdoc />
    public Task<LdapUser?> AuthenticateAsync(string userName, string password)
    {
        var entry = _directory.Users.FirstOrDefault(u =>
            string.Equals(u.UserName, userName, StringComparison.OrdinalIgnoreCase) && u.Password == password);
        return Task.FromResult(entry == null ? null : new LdapUser
        {
            UserName = entry.UserName,
            Email = entry.Email,
            DisplayName = entry.DisplayName,
            Groups = GroupsOf(entry)
        });
    }

    /// <inheritdoc />
    public Task<List<LdapGroup>> GetUserGroupsAsync(string email)
    {
        var entry = _directory.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
        return Task.FromResult(entry == null ? new List<LdapGroup>() : GroupsOf(entry));
    }

    private List<LdapGroup> GroupsOf(DirectoryUser user) =>
        _directory.Groups.Where(g => user.Groups.Contains(g.Name)).ToList();

    private class DirectoryFile
    {
        public List<LdapGroup> Groups { get; set; } = new();

        public List<DirectoryUser> Users { get; set; } = new();
    }

    private class DirectoryUser
    {
        public string UserName { get; set; } = string.Empty;

        public string Email { get; set; } = string.Empty;

        public string DisplayName { get; set; } = string.Empty;

        public string Password { get; set; } = string.Empty;

        public List<string> Groups { get; set; } = new();
    }
}
