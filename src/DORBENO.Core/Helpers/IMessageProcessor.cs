namespace DORBENO.Core.Helpers;

/// <summary>
/// Fills the {name} placeholders of a message text.
/// </summary>
public interface IMessageProcessor
{
    /// <summary>
    /// Replaces each {name} placeholder of <paramref name="message"/> with the value stored under that name.
    /// </summary>
    /// <param name="message">The text with placeholders.</param>
    /// <param name="values">The placeholder values; placeholders without a value stay as they are.</param>
    /// <returns>The filled text.</returns>
    string ProcessMessage(string message, IDictionary<string, object>? values);
}
