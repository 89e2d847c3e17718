/*
 * Turns known application exceptions thrown further down the request pipeline into HTTP responses.
 * Invoke awaits the next delegate. On an ApplicationException, HandleExceptionAsync picks an MVC
 * result by the exception's subtype and runs it directly against the HttpContext.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Abstractions;
using Lordetro.Aquadvanced.Worksites.Application.Exceptions;
using Lordetro.Aquadvanced.Worksites.Domain.Exceptions;
using ApplicationException = Lordetro.Aquadvanced.Worksites.Domain.Exceptions.ApplicationException;

namespace Lordetro.Aquadvanced.Worksites.API;

internal class ApplicationExceptionHandlingMiddleware
{
    private readonly RequestDelegate next;

    public ApplicationExceptionHandlingMiddleware(
        RequestDelegate next)
    {
        this.next = next;
    }

    public async Task Invoke(
        HttpContext context)
    {
        try
        {
            await this.next.Invoke(context);
        }
        catch (ApplicationException ex)
        {
            await this.HandleExceptionAsync(
                context,
                ex);
        }
    }

    /// <summary>
    /// Not-found gives 404, forbidden runs the authentication forbid handling, and business
    /// validation gives 400 with the exception data as body. Any other subtype is thrown again and
    /// leaves this middleware as if it had not been caught.
    /// </summary>
    private async Task HandleExceptionAsync(
        HttpContext context,
        ApplicationException exception)
    {
        var result = exception switch
        {
            NotFoundException => (IActionResult)new NotFoundResult(),
            ForbiddenException => new ForbidResult(),
            BusinessValidationException businessValidationException => new BadRequestObjectResult(businessValidationException.ExceptionData),
            _ => throw exception
        };

        // These results run outside MVC routing, so an ActionContext with empty route data and an
        // empty descriptor is built only to satisfy ExecuteResultAsync.
        var actionContext = new ActionContext(
            context,
            new RouteData(),
            new ActionDescriptor());

        await result.ExecuteResultAsync(actionContext);
    }
}
