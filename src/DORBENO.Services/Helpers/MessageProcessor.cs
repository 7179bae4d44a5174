/*
 * Fills {name} placeholders from the dictionary; a placeholder whose key is missing stays as
 * written.
 */
using System.Text.RegularExpressions;
using DORBENO.Core.Helpers;

namespace DORBENO.Services.Helpers;

/// <summary>
/// Fills {name} placeholders of message texts from a dictionary of values.
/// </summary>
public partial class MessageProcessor : IMessageProcessor
{
    /// <inheritdoc />
    public string ProcessMessage(string message, IDictionary<string, object>? values)
    {
        if (string.IsNullOrEmpty(message) || values == null || values.Count == 0)
        {
            return message;
        }

        // A key whose value is null gives an empty string, so "Hi {user}" with user null becomes
        // "Hi ".
        return Placeholder().Replace(message, match =>
            values.TryGetValue(match.Groups[1].Value, out var value) ? value?.ToString() ?? string.Empty : match.Value);
    }

    /// <summary>
    /// Only letters, digits and underscores match, so "{first name}" is left untouched.
    /// </summary>
    [GeneratedRegex(@"\{(\w+)\}")]
    private static partial Regex Placeholder();
}
