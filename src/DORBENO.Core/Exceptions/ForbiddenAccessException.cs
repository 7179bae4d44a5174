namespace DORBENO.Core.Exceptions;

/// <summary>
/// Thrown when the user lacks the right for an operation.
/// </summary>
public class ForbiddenAccessException : Exception
{
    public ForbiddenAccessException(string message) : base(message)
    {
    }
}
