/*
 * Exceptions raised by the application layer, each deriving from the domain ApplicationException
 * that the alias names in place of System.ApplicationException: one for a missing item, one for a
 * refused action, and one for broken business rules that carries every field with its reason.
 */
using ApplicationException = Lordetro.Aquadvanced.Worksites.Domain.Exceptions.ApplicationException;

namespace Lordetro.Aquadvanced.Worksites.Application.Exceptions;

public class NotFoundException : ApplicationException
{
    public NotFoundException(string message)
        : base(message)
    {
    }
}

public class ForbiddenException : ApplicationException
{
    public ForbiddenException(string message)
        : base(message)
    {
    }
}

public class BusinessValidationException : ApplicationException
{
    public BusinessValidationException(IDictionary<string, string> exceptionData)
        : base("The request breaks a business rule.")
    {
        // The dictionary is kept by reference, and the synchronization joins its values into a
        // single log message.
        this.ExceptionData = exceptionData;
    }

    /// <summary>
    /// Each wrong field and why, sent back as the body of the 400 reply.
    /// </summary>
    public IDictionary<string, string> ExceptionData { get; }
}
