namespace DORBENO.Core.Exceptions;

/// <summary>
/// Thrown when a requested resource does not exist.
/// </summary>
public class NotFoundException : Exception
{
    public NotFoundException(string message) : base(message)
    {
    }
}
