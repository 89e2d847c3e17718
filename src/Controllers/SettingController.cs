/*
 * Serves two settings payloads to the web client. The static payload combines flags read once from
 * WorksiteOptions with the current user's permission names, resolved through the identity and
 * authorization services. The dynamic payload reads the read-only flag and the date bounds from an
 * optional worksite context getter. When no getter is injected, it falls back to false and nulls.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Options;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Management;
using Lordetro.Aquadvanced.Worksites.Application.Permissions;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Identity;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/settings")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class SettingController : ControllerBase
{
    /// <summary>
    /// Assigned only in the constructor that takes the optional getter; it may be null, so every
    /// use goes through the null-conditional operator.
    /// </summary>
    private readonly IWorksiteContextGetter worksiteContextGetter;
    private readonly IIdentityService identityService;
    private readonly IUserAuthorizationInfoProvider userAuthorizationInfoProvider;
    private readonly WorksiteOptions worksiteOptions;

    /// <summary>
    /// This constructor leaves worksiteContextGetter null, so GetDynamicSettings returns its
    /// defaults when the controller is built this way.
    /// </summary>
    public SettingController(
        IOptions<WorksiteOptions> worksiteOptions,
        IIdentityService identityService,
        IUserAuthorizationInfoProvider userAuthorizationInfoProvider)
    {
        // Options are read once per controller instance, so flag values are those current when the
        // request created the controller.
        this.worksiteOptions = worksiteOptions.Value;
        this.identityService = identityService;
        this.userAuthorizationInfoProvider = userAuthorizationInfoProvider;
    }

    /// <summary>
    /// The constructor the framework uses; without a registered IWorksiteContextGetter it is left
    /// null, which GetDynamicSettings tolerates.
    /// </summary>
    [ActivatorUtilitiesConstructor]
    public SettingController(
        IOptions<WorksiteOptions> worksiteOptions,
        IIdentityService identityService,
        IUserAuthorizationInfoProvider userAuthorizationInfoProvider, IWorksiteContextGetter? worksiteContextGetter = null)
        : this(worksiteOptions, identityService, userAuthorizationInfoProvider)
    {
        this.worksiteContextGetter = worksiteContextGetter;
    }

    [HttpGet("static")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<StaticWorksiteWebSettings>> GetStaticSettings()
    {
        var authorizationInfo = await userAuthorizationInfoProvider.GetUserAuthorizationInfoAsync(identityService.CurrentUser);

        // Administrators get every name in WorksitePermissions.AllPermissions. Other users get the
        // names flattened from their profiles' nested profiles, with no Distinct. For example,
        // profiles holding [Read, Edit] and [Read] produce [Read, Edit, Read].
        var permissions = authorizationInfo.IsAdministrator
            ? WorksitePermissions.AllPermissions.Select(permission => permission.Name).ToArray()
            : authorizationInfo.Profiles
                .SelectMany(p => p.Profiles)
                .SelectMany(p => p.Permissions)
                .Select(p => p.Name).ToArray();

        return Ok(new StaticWorksiteWebSettings
        {
            IsWorksiteDisplayMode = worksiteOptions.IsWorksiteDisplayMode,
            IsReroutingActive = worksiteOptions.ReroutingIsActive,
            Permissions = permissions
        });
    }

    [HttpGet("dynamic")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public Task<ActionResult<DynamicWorksiteWebSettings>> GetDynamicSettings()
    {
        // Without a getter, IsReaOnly falls back to false and both dates to null, so the client
        // sees an editable context with no date limits.
        var worksiteSettingsResponseDto = new DynamicWorksiteWebSettings
        {
            IsReaOnly = worksiteContextGetter?.IsReadonly ?? false,
            MinDate = worksiteContextGetter?.MinDate,
            MaxDate = worksiteContextGetter?.MaxDate,
        };

        // The work is synchronous, so the result is wrapped in a completed Task to keep the async
        // signature.
        return Task.FromResult<ActionResult<DynamicWorksiteWebSettings>>(Ok(worksiteSettingsResponseDto));
    }
}
