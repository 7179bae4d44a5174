namespace DORBENO.Core.Exceptions;

/// <summary>
/// Thrown when a token does not carry the expected claims.
/// </summary>
public class InvalidTokenException : Exception
{
    public InvalidTokenException(string message) : base(message)
    {
    }
}
