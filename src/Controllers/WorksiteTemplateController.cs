/*
 * Exposes worksite template operations over HTTP: creating a template from a worksite, listing
 * templates, checking and applying a template's configurations to a worksite, and deleting a
 * template. Every action first rejects read-only contexts, then awaits the template access check,
 * and only then calls the template manager with the current user or data container. The optional
 * worksite context getter supplies both the data container id and the read-only flag. When no
 * getter is present, defaults apply.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Management;
using Lordetro.Aquadvanced.Worksites.Application.Permissions;
using Lordetro.Em2s.Application.Authorization;
using Lordetro.Em2s.Application.Web.API.Identity;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

/// <summary>
/// Manage worksite templates.
/// </summary>
[ApiController]
[Route(ControllerRoute)]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class WorksiteTemplateController : ControllerBase
{
    private readonly IWorksiteTemplateManager worksiteTemplateManager;
    private readonly IIdentityService identityService;
    /// <summary>
    /// Null when the three-argument constructor is used. The two properties below then return their
    /// fallbacks.
    /// </summary>
    private readonly IWorksiteContextGetter worksiteContextGetter;
    private readonly IAuthorizationChecker authorizationChecker;

    /// <summary>
    /// The route repeats the text of ApiConsts.WorksitesApiPrefix as a literal instead of
    /// referencing it, so changing that constant does not move these routes.
    /// </summary>
    private const string ControllerRoute = "api/aqdvud.worksites/worksite-templates";

    public WorksiteTemplateController(IWorksiteTemplateManager worksiteTemplateManager,
        IIdentityService identityService,
        IAuthorizationChecker authorizationChecker)
    {
        this.worksiteTemplateManager = worksiteTemplateManager;
        this.identityService = identityService;
        this.authorizationChecker = authorizationChecker;
    }

    /// <summary>
    /// This constructor adds the context getter on top of the three-argument one; the other fields
    /// are set by the chained call, so they must stay assigned there. The framework uses this one;
    /// without a registered context getter it is left null.
    /// </summary>
    [ActivatorUtilitiesConstructor]
    public WorksiteTemplateController(IWorksiteTemplateManager worksiteTemplateManager,
        IIdentityService identityService,
        IAuthorizationChecker authorizationChecker,
        IWorksiteContextGetter? worksiteContextGetter = null) : this(worksiteTemplateManager,
        identityService,
        authorizationChecker)
    {
        // Assigned after the chained call has set the other three fields, so all four are
        // populated before any action runs.
        this.worksiteContextGetter = worksiteContextGetter;
    }

    /// <summary>
    /// Without a worksite context getter the controller falls back to the default data container
    /// (1), so creates and applies made without one always target container 1, never the template
    /// container (-1).
    /// </summary>
    private int DataContainerId => worksiteContextGetter?.DataContainerId ??
                                   WorksiteConstants.DefaultDataContainerId;

    /// <summary>
    /// With no context getter the context counts as writable, so the read-only guard never throws.
    /// </summary>
    private bool IsReadonly => worksiteContextGetter?.IsReadonly ?? false;
    
    [HttpPut("{worksiteId}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<ActionResult<WorksiteTemplate>> CreateWorksiteTemplateAsync(Guid worksiteId)
    {
        // The read-only check is synchronous and comes first, so a read-only context throws before
        // the authorization checker is awaited. The same order holds in every action, including
        // the GET ones.
        AssertThatContextIsNotReadonly();
        await authorizationChecker.AssertThatUserCanAccessWorksiteTemplates();
        
        // The new template is tied to the current user and the context's data container. For
        // example, a getter reporting container 5 passes 5, while no getter passes 1.
        var result = await worksiteTemplateManager.CreateWorksiteTemplateAsync(worksiteId,
            identityService.CurrentUserId,
            DataContainerId);
        return Ok(result);
    }
    
    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<ActionResult<IReadOnlyCollection<WorksiteTemplate>>> GetWorksiteTemplatesAsync()
    {
        AssertThatContextIsNotReadonly();
        await authorizationChecker.AssertThatUserCanAccessWorksiteTemplates();
        
        // No container id or user is passed here, so the listing does not vary with the current
        // worksite context.
        var result = await worksiteTemplateManager.GetWorksiteTemplatesAsync();
        return Ok(result);
    }
    
    [HttpGet("{templateId}/{worksiteId}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<ActionResult<IReadOnlyCollection<TemplateError>>> GetTemplateConfigurationsThatCannotBeAddedToWorksiteAsync(Guid templateId, Guid worksiteId)
    {
        AssertThatContextIsNotReadonly();
        await authorizationChecker.AssertThatUserCanAccessWorksiteTemplates();
        
        // Whatever collection the manager returns, including an empty one, is sent back with
        // status 200.
        var errors =  await worksiteTemplateManager.GetTemplateConfigurationsThatCannotBeAddedToWorksiteAsync(templateId, worksiteId, DataContainerId);
        return Ok(errors);
    }
    
    [HttpPost("{templateId}/{worksiteId}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<ActionResult<AddTemplateConfigurationToWorksiteOutput>> AddTemplateConfigurationToWorksite(Guid templateId, Guid worksiteId)
    {
        AssertThatContextIsNotReadonly();
        await authorizationChecker.AssertThatUserCanAccessWorksiteTemplates();
        
        // Applies the template to the worksite in the current data container.
        // GetTemplateConfigurationsThatCannotBeAddedToWorksiteAsync can be called first to learn
        // which configurations would be rejected.
        var result =  await worksiteTemplateManager.AddTemplateConfigurationToWorksiteAsync(templateId, worksiteId, DataContainerId);
        return Ok(result);
    }
    
    [HttpDelete("{templateId}")]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    [ProducesResponseType(StatusCodes.Status403Forbidden)]
    public async Task<ActionResult> DeleteWorksiteTemplate(Guid templateId)
    {
        AssertThatContextIsNotReadonly();
        await authorizationChecker.AssertThatUserCanAccessWorksiteTemplates();

        // Deletion takes only the template id. Neither the data container nor the user is passed.
        await worksiteTemplateManager.DeleteWorksiteTemplateAsync(templateId);
        return Ok();
    }
    
    /// <summary>
    /// Shared guard that every action calls first. It throws the application-layer
    /// ForbiddenException with a fixed message.
    /// </summary>
    private void AssertThatContextIsNotReadonly()
    {
        if (IsReadonly)
        {
            throw new Lordetro.Aquadvanced.Worksites.Application.Exceptions.ForbiddenException("The application is read only");
        }
    }
}
