using DORBENO.Core.Enums;

namespace DORBENO.Core.Models;

/// <summary>
/// A service result carrying a <see cref="ResponseCode"/>, an optional message and the model.
/// </summary>
/// <typeparam name="T">The type of the response model.</typeparam>
public class CodeResponse<T>
{
    public ResponseCode Code { get; set; }

    public string? Message { get; set; }

    public T? ResponseModel { get; set; }

    /// <summary>
    /// Creates a successful response holding <paramref name="model"/>.
    /// </summary>
    public static CodeResponse<T> Ok(T model) => new() { Code = ResponseCode.Success, ResponseModel = model };

    /// <summary>
    /// Creates a failed response with the given code and message.
    /// </summary>
    public static CodeResponse<T> Fail(ResponseCode code, string message) => new() { Code = code, Message = message };
}
