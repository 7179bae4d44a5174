namespace DORBENO.Core.Enums;

/// <summary>
/// Outcome codes of a <see cref="DORBENO.Core.Models.CodeResponse{T}"/>; the API maps them to HTTP statuses.
/// </summary>
public enum ResponseCode
{
    Success,
    BadRequest,
    Unauthorized,
    NotFound,
    ResourceConflict,
    InternalServerError
}
