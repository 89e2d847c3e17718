/*
 * Startup hooks that add this API to a host. They register the AutoMapper profiles of this
 * assembly and an OpenAPI document, add the exception-handling middleware, and add the controllers
 * as an MVC application part.
 */
using Microsoft.Extensions.DependencyInjection;
using FendaVia.Em2s.Runtime;
using Lordetro.Em2s.Application;

namespace Lordetro.Aquadvanced.Worksites.API;

public static class WorkSiteApiExtensions
{
    public static RuntimeInitializationContext ConfigureWorksiteApi(
        this RuntimeInitializationContext context)
    {
        context.Services.AddAutoMapper(cfg =>
            {
                cfg.AddMaps(typeof(WorkSiteApiExtensions).Assembly);
            });

        context.Services.AddOpenApiDocument(settings =>
        {
            settings.DocumentName = ApiConsts.WorksitesV1GroupName;
            // The document includes only actions tagged with this group name, as the three
            // controllers here are.
            settings.ApiGroupNames = [ApiConsts.WorksitesV1GroupName];
            settings.Title = $"Lordetro - Aquadvanced - Worksites API BFF v1";
            settings.Version = ApplicationVersionInfo.ProductVersion;
        });

        return context;
    }

    public static IApplicationBuilder RegisterMiddleWares(this IApplicationBuilder builder)
    {
        // The middleware only catches exceptions thrown by components added after it, so it has to
        // come before the endpoints in the pipeline.
        return builder.UseMiddleware<ApplicationExceptionHandlingMiddleware>();
    }

    public static IMvcBuilder RegisterControllers(
        this IMvcBuilder builder)
    {
        // Lets MVC discover this assembly's controllers when the host is a different assembly.
        return builder.AddApplicationPart(typeof(WorkSiteApiExtensions).Assembly);
    }
}
