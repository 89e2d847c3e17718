namespace Lordetro.Aquadvanced.Worksites.Domain.Exceptions;

/// <summary>
/// Base of the exceptions that the application turns into HTTP replies.
/// </summary>
public abstract class ApplicationException : Exception
{
    protected ApplicationException(string message)
        : base(message)
    {
    }
}
