// Stand-in for the maker's runtime: the user's profiles and permissions, read from the host's
// configuration ("User" section), and the permission check built on them.
using Lordetro.Em2s.Application.Web.API.Identity;
using Microsoft.Extensions.Configuration;
using System.Security.Claims;

namespace Lordetro.Em2s.Application.Authorization;

public class Permission
{
    public string Name { get; set; } = null!;
}

public class Profile
{
    public string Name { get; set; } = null!;
    public List<Permission> Permissions { get; set; } = [];
}

public class ProfileGroup
{
    public string Name { get; set; } = null!;
    public List<Profile> Profiles { get; set; } = [];
}

public class UserAuthorizationInfo
{
    public bool IsAdministrator { get; set; }
    public List<ProfileGroup> Profiles { get; set; } = [];
}

public interface IUserAuthorizationInfoProvider
{
    Task<UserAuthorizationInfo> GetUserAuthorizationInfoAsync(ClaimsPrincipal user);
}

public interface IAuthorizationChecker
{
    Task<bool> IsGrantedAsync(string permissionName);
}

internal class ConfiguredUserAuthorizationInfoProvider : IUserAuthorizationInfoProvider
{
    private readonly IConfiguration configuration;

    public ConfiguredUserAuthorizationInfoProvider(IConfiguration configuration)
    {
        this.configuration = configuration;
    }

    // Every request is signed in as the configured user, so the user's info is that section.
    public Task<UserAuthorizationInfo> GetUserAuthorizationInfoAsync(ClaimsPrincipal user) =>
        Task.FromResult(this.configuration.GetSection("User").Get<UserAuthorizationInfo>() ?? new UserAuthorizationInfo());
}

internal class AuthorizationChecker : IAuthorizationChecker
{
    private readonly IUserAuthorizationInfoProvider userAuthorizationInfoProvider;
    private readonly IIdentityService identityService;

    public AuthorizationChecker(IUserAuthorizationInfoProvider userAuthorizationInfoProvider, IIdentityService identityService)
    {
        this.userAuthorizationInfoProvider = userAuthorizationInfoProvider;
        this.identityService = identityService;
    }

    public async Task<bool> IsGrantedAsync(string permissionName)
    {
        var info = await this.userAuthorizationInfoProvider.GetUserAuthorizationInfoAsync(this.identityService.CurrentUser);

        return info.IsAdministrator || info.Profiles
            .SelectMany(group => group.Profiles)
            .SelectMany(profile => profile.Permissions)
            .Any(permission => permission.Name == permissionName);
    }
}
