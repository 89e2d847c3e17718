// Stand-in for the maker's runtime: the signed-in user of the current request.
using System.Security.Claims;
using Microsoft.AspNetCore.Http;

namespace Lordetro.Em2s.Application.Web.API.Identity;

public interface IIdentityService
{
    Guid CurrentUserId { get; }

    ClaimsPrincipal CurrentUser { get; }
}

internal class IdentityService : IIdentityService
{
    private readonly IHttpContextAccessor httpContextAccessor;

    public IdentityService(IHttpContextAccessor httpContextAccessor)
    {
        this.httpContextAccessor = httpContextAccessor;
    }

    public ClaimsPrincipal CurrentUser => this.httpContextAccessor.HttpContext!.User;

    public Guid CurrentUserId => Guid.Parse(this.CurrentUser.FindFirstValue(ClaimTypes.NameIdentifier)!);
}
