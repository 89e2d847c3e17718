using FendaVia.Em2s.Runtime;
using Microsoft.Extensions.DependencyInjection;

namespace Lordetro.Aquadvanced.Worksites.Application;

public static class WorksiteApplicationExtensions
{
    public static RuntimeInitializationContext ConfigureWorksiteApplication(
        this RuntimeInitializationContext context)
    {
        context.Services.Configure<WorksiteOptions>(context.Configuration.GetSection(nameof(WorksiteOptions)));
        context.Services.AddSingleton<WorksiteMemoryStore>();

        // Every class of this assembly is registered under each of the application's interfaces
        // that it implements, so a new use case needs no change here.
        var implementations = typeof(WorksiteMemoryStore).Assembly.GetTypes()
            .Where(type => type is { IsClass: true, IsAbstract: false })
            .SelectMany(type => type.GetInterfaces()
                .Where(contract => contract.Namespace?.StartsWith(typeof(WorksiteMemoryStore).Namespace!) == true)
                .Select(contract => (contract, type)));
        foreach (var (contract, type) in implementations)
        {
            context.Services.AddScoped(contract, type);
        }

        return context;
    }
}
