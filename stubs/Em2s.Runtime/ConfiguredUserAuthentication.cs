// Stand-in for the maker's sign-in: an authentication scheme that signs every request in as the
// user of the host's configuration ("User" section: Id, Name), and the registration of the
// runtime's services.
using System.Security.Claims;
using System.Text.Encodings.Web;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Identity;
using Microsoft.AspNetCore.Authentication;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace FendaVia.Em2s.Runtime;

public class ConfiguredUserAuthenticationHandler : AuthenticationHandler<AuthenticationSchemeOptions>
{
    public const string SchemeName = "ConfiguredUser";
    private readonly IConfiguration configuration;

    public ConfiguredUserAuthenticationHandler(
        IOptionsMonitor<AuthenticationSchemeOptions> options,
        ILoggerFactory logger,
        UrlEncoder encoder,
        IConfiguration configuration)
        : base(options, logger, encoder)
    {
        this.configuration = configuration;
    }

    protected override Task<AuthenticateResult> HandleAuthenticateAsync()
    {
        var user = this.configuration.GetSection("User");
        var identity = new ClaimsIdentity(
            [new Claim(ClaimTypes.NameIdentifier, user["Id"]!), new Claim(ClaimTypes.Name, user["Name"] ?? user["Id"]!)],
            SchemeName);

        return Task.FromResult(AuthenticateResult.Success(
            new AuthenticationTicket(new ClaimsPrincipal(identity), SchemeName)));
    }
}

public static class RuntimeServiceCollectionExtensions
{
    public static IServiceCollection AddEm2sRuntime(this IServiceCollection services)
    {
        services.AddHttpContextAccessor();
        services.AddAuthentication(ConfiguredUserAuthenticationHandler.SchemeName)
            .AddScheme<AuthenticationSchemeOptions, ConfiguredUserAuthenticationHandler>(ConfiguredUserAuthenticationHandler.SchemeName, null);
        services.AddAuthorization();
        services.AddScoped<IIdentityService, IdentityService>();
        services.AddScoped<IUserAuthorizationInfoProvider, ConfiguredUserAuthorizationInfoProvider>();
        services.AddScoped<IAuthorizationChecker, AuthorizationChecker>();

        return services;
    }
}
