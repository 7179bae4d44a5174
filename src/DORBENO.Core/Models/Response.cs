using System.Net;

namespace DORBENO.Core.Models;

/// <summary>
/// A service result carrying an HTTP status code, a success flag, an optional message and the model.
/// </summary>
/// <typeparam name="T">The type of the response model.</typeparam>
public class Response<T>
{
    public HttpStatusCode Code { get; set; }

    public bool Success { get; set; }

    public string? Message { get; set; }

    public T? ResponseModel { get; set; }

    /// <summary>
    /// Creates a successful (200) response holding <paramref name="model"/>.
    /// </summary>
    public static Response<T> Ok(T? model, string? message = null) =>
        new() { Code = HttpStatusCode.OK, Success = true, ResponseModel = model, Message = message };

    /// <summary>
    /// Creates a failed response with the given status code and message.
    /// </summary>
    public static Response<T> Fail(HttpStatusCode code, string message) =>
        new() { Code = code, Success = false, Message = message };
}
