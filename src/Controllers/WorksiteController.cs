/*
 * Exposes worksites over HTTP, along with their configurations, reroutings, history, conflicts and
 * export data. Each action maps the request to a use-case input where a mapping exists, runs one
 * injected use case, and wraps the result in an HTTP result. Each call is scoped to a data
 * container and a read-only flag, both read through an optional context getter with fallback
 * values when no getter is injected. Every POST, PUT and DELETE action checks the read-only flag
 * before it calls its use case; GET actions skip that check.
 */
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Exceptions;
using Lordetro.Aquadvanced.Worksites.Application.Management;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;
using Lordetro.Aquadvanced.Worksites.Domain;
using Lordetro.Em2s.Application.Web.API.Identity;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System.Runtime.InteropServices;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

/// <summary>
/// The route constant is shared by the attribute routing and by the Location URLs built in the
/// Created responses, so changing it moves both together.
/// </summary>
[ApiController]
[Route(ControllerRoute)]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class WorksiteController : ControllerBase
{
    private const string ControllerRoute = "api/aqdvud.worksites/worksites";
    private readonly ICreateWorksite createWorksite;
    private readonly IGetWorksite getWorksite;
    private readonly IUpdateWorksite updateWorksite;
    private readonly IAddWorksiteConfiguration addWorksiteConfiguration;
    private readonly IGetWorksiteConfiguration getWorksiteConfiguration;
    private readonly IUpdateWorksiteConfiguration updateWorksiteConfiguration;
    private readonly IDeleteWorksiteConfiguration deleteWorksiteConfiguration;
    private readonly IDeleteWorksiteConfigurations deleteWorksiteConfigurations;
    private readonly IDeleteWorksite deleteWorksite;
    private readonly IGetWorksites getWorksites;
    private readonly IGetWorksiteHistories getWorksiteHistories;
    private readonly ICloneWorksite cloneWorksite;
    private readonly IGetWorksitesForExport getWorksitesForExport;
    private readonly IGetWorksitesExtended getWorksitesExtended;
    private readonly IIdentityService identityService;
    /// <summary>
    /// Nullable because the framework-chosen constructor marks it optional; the first constructor
    /// never sets it, so it stays null when that one is used.
    /// </summary>
    private readonly IWorksiteContextGetter? worksiteContextGetter;
    private readonly IAddWorksiteRerouting addWorksiteRerouting;
    private readonly IDeleteWorksiteReroutings deleteWorksiteReroutings;
    private readonly IGetWorksiteRerouting getWorksiteRerouting;
    private readonly IUpdateWorksiteRerouting updateWorksiteRerouting;
    private readonly IGetWorksiteConflicts getWorksiteConflicts;

    /// <summary>
    /// Sets every dependency except the context getter, so an instance built here runs with the
    /// default data container and is never read-only.
    /// </summary>
    public WorksiteController(ICreateWorksite createWorksite, IGetWorksite getWorksite, IUpdateWorksite updateWorksite, IAddWorksiteConfiguration addWorksiteConfiguration, IGetWorksiteConfiguration getWorksiteConfiguration, IUpdateWorksiteConfiguration updateWorksiteConfiguration, IDeleteWorksiteConfiguration deleteWorksiteConfiguration, IDeleteWorksiteConfigurations deleteWorksiteConfigurations, IDeleteWorksite deleteWorksite, IGetWorksites getWorksites, IGetWorksiteHistories getWorksiteHistories, ICloneWorksite cloneWorksite, IGetWorksitesForExport getWorksitesForExport, IGetWorksitesExtended getWorksitesExtended, IIdentityService identityService, IAddWorksiteRerouting addWorksiteRerouting, IDeleteWorksiteReroutings deleteWorksiteReroutings, IGetWorksiteRerouting getWorksiteRerouting, IUpdateWorksiteRerouting updateWorksiteRerouting, IGetWorksiteConflicts getWorksiteConflicts)
    {
        this.createWorksite = createWorksite;
        this.getWorksite = getWorksite;
        this.updateWorksite = updateWorksite;
        this.addWorksiteConfiguration = addWorksiteConfiguration;
        this.getWorksiteConfiguration = getWorksiteConfiguration;
        this.updateWorksiteConfiguration = updateWorksiteConfiguration;
        this.deleteWorksiteConfiguration = deleteWorksiteConfiguration;
        this.deleteWorksiteConfigurations = deleteWorksiteConfigurations;
        this.deleteWorksite = deleteWorksite;
        this.getWorksites = getWorksites;
        this.getWorksiteHistories = getWorksiteHistories;
        this.cloneWorksite = cloneWorksite;
        this.getWorksitesForExport = getWorksitesForExport;
        this.getWorksitesExtended = getWorksitesExtended;
        this.identityService = identityService;
        this.addWorksiteRerouting = addWorksiteRerouting;
        this.deleteWorksiteReroutings = deleteWorksiteReroutings;
        this.getWorksiteRerouting = getWorksiteRerouting;
        this.updateWorksiteRerouting = updateWorksiteRerouting;
        this.getWorksiteConflicts = getWorksiteConflicts;
    }

    // The framework uses this constructor; without a registered context getter it is left null.
    [ActivatorUtilitiesConstructor]
    public WorksiteController(ICreateWorksite createWorksite, IGetWorksite getWorksite, IUpdateWorksite updateWorksite, IAddWorksiteConfiguration addWorksiteConfiguration, IGetWorksiteConfiguration getWorksiteConfiguration, IUpdateWorksiteConfiguration updateWorksiteConfiguration, IDeleteWorksiteConfiguration deleteWorksiteConfiguration, IDeleteWorksiteConfigurations deleteWorksiteConfigurations, IDeleteWorksite deleteWorksite, IGetWorksites getWorksites, IGetWorksiteHistories getWorksiteHistories, ICloneWorksite cloneWorksite, IGetWorksitesForExport getWorksitesForExport, IGetWorksitesExtended getWorksitesExtended, IIdentityService identityService, IAddWorksiteRerouting addWorksiteRerouting, IDeleteWorksiteReroutings deleteWorksiteReroutings, IGetWorksiteRerouting getWorksiteRerouting, IUpdateWorksiteRerouting updateWorksiteRerouting, [Optional, DefaultParameterValue(null)] IWorksiteContextGetter? worksiteContextGetter, IGetWorksiteConflicts getWorksiteConflicts) : this(createWorksite, getWorksite, updateWorksite, addWorksiteConfiguration, getWorksiteConfiguration, updateWorksiteConfiguration, deleteWorksiteConfiguration, deleteWorksiteConfigurations, deleteWorksite, getWorksites, getWorksiteHistories, cloneWorksite, getWorksitesForExport, getWorksitesExtended, identityService, addWorksiteRerouting, deleteWorksiteReroutings, getWorksiteRerouting, updateWorksiteRerouting, getWorksiteConflicts)
    {
        // Stored only after the chained constructor has assigned all other fields; a null here
        // makes both context properties fall back.
        this.worksiteContextGetter = worksiteContextGetter;
    }

    /// <summary>
    /// Evaluated on every access, so each use-case call reads the getter's current value; with no
    /// getter, DefaultDataContainerId is used.
    /// </summary>
    private int DataContainerId => this.worksiteContextGetter?.DataContainerId ?? WorksiteConstants.DefaultDataContainerId;

    /// <summary>
    /// With no getter this is false, which means the write actions are allowed rather than refused.
    /// </summary>
    private bool IsReadonly => this.worksiteContextGetter?.IsReadonly ?? false;

    [HttpPost]
    [ProducesResponseType(201)]
    [ProducesResponseType(403)]
    public async Task<ActionResult<WorksiteOutput>> Create([FromBody] CreateWorksiteInput input)
    {
        // Runs before the use case so that a read-only context throws before anything is created.
        this.AssertThatContextIsNotReadonly();
        // The current user id is passed so the use case gets the caller's identity along with the
        // container.
        var result = await this.createWorksite.Execute(input, this.identityService.CurrentUserId, this.DataContainerId);
        
        // The Location header points to the new worksite, e.g. result.Id of g gives
        // "/api/aqdvud.worksites/worksites/g", which GetById serves.
        return Created($"/{ControllerRoute}/{result.Id}", result);
    }

    [HttpGet("{worksiteId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<GetWorksiteRequestOutput>> GetById(Guid worksiteId)
    {
        var output = await this.getWorksite.Execute(worksiteId, this.DataContainerId);
        // The use-case output is mapped to a request output type rather than returned as is.
        return Ok(GetWorksiteRequestOutputMapping.ToRequestOutput(output));
    }

    [HttpPut("{worksiteId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(403)]
    [ProducesResponseType(500)]
    public async Task<ActionResult> Update(Guid worksiteId, [FromBody] UpdateWorksiteRequestInput requestInput)
    {
        // Checked before the request body is mapped or handed to the use case.
        this.AssertThatContextIsNotReadonly();
        // The HTTP body is turned into the use-case input type first, then passed with the
        // caller's id and the current container.
        await this.updateWorksite.Execute(worksiteId, UpdateWorksiteRequestInputMapping.ToUseCaseInput(requestInput), this.identityService.CurrentUserId, this.DataContainerId);
        
        return Ok();
    }

    [HttpPost("{worksiteId}/configurations")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult<AddWorksiteConfigurationRequestOutput>> AddWorksiteConfiguration(Guid worksiteId, [FromBody] WorksiteConfigurationRequestInput requestInput, [FromQuery] bool isTemplate = false)
    {
        // A template add still goes through the read-only check.
        this.AssertThatContextIsNotReadonly();
        // The isTemplate flag is passed through with the normal DataContainerId, so the use case
        // decides where templates go; GetWorksiteConfiguration and DeleteWorksiteConfiguration
        // instead swap the container id themselves.
        var output = await this.addWorksiteConfiguration.Execute(worksiteId, WorksiteConfigurationRequestInputMapping.ToUseCaseInput(requestInput), this.DataContainerId, isTemplate);
        
        // The Location URL nests the new configuration id under its worksite, matching the
        // GetWorksiteConfiguration route.
        return Created($"/{ControllerRoute}/{worksiteId}/configurations/{output.Id}", AddWorksiteConfigurationRequestOutputMapping.ToRequestOutput(output));
    }

    [HttpPost("{worksiteId}/reroutings")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult<WorksiteReroutingRequestOutput>> AddWorksiteRerouting(Guid worksiteId, [FromBody] WorksiteReroutingRequestInput requestInput)
    {
        this.AssertThatContextIsNotReadonly();
        // Reroutings have no template flag and always use the current container.
        var output = await this.addWorksiteRerouting.Execute(worksiteId, WorksiteReroutingRequestInputMapping.ToUseCaseInput(requestInput), this.DataContainerId);

        // Location matches the GetWorksiteRerouting route for this worksite and rerouting id.
        return Created($"/{ControllerRoute}/{worksiteId}/reroutings/{output.Id}", WorksiteReroutingRequestOutputMapping.ToRequestOutput(output));
    }

    [HttpGet("{worksiteId}/configurations/{configurationId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<GetWorksiteConfigurationRequestOutput>> GetWorksiteConfiguration(Guid worksiteId, Guid configurationId, [FromQuery] bool isTemplate = false)
    {
        // When isTemplate is true, the lookup uses TemplateDataContainerId in place of the context
        // container, so templates are read from their own container whatever the caller's context
        // is.
        var output = await this.getWorksiteConfiguration.Execute(worksiteId,  configurationId, isTemplate ? WorksiteConstants.TemplateDataContainerId : this.DataContainerId);
        return Ok(GetWorksiteConfigurationRequestOutputMapping.ToRequestOutput(output));
    }

    [HttpGet("{worksiteId}/reroutings/{reroutingId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<WorksiteReroutingRequestOutput>> GetWorksiteRerouting(Guid worksiteId, Guid reroutingId)
    {
        // The rerouting is looked up by both worksite id and rerouting id within the current
        // container.
        var output = await this.getWorksiteRerouting.Execute(worksiteId, reroutingId, this.DataContainerId);
        return Ok(WorksiteReroutingRequestOutputMapping.ToRequestOutput(output));
    }

    [HttpPut("{worksiteId}/configurations/{configurationId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult<UpdateWorksiteConfigurationOutput>> UpdateWorksiteConfiguration(Guid worksiteId, Guid configurationId, [FromBody] WorksiteConfigurationRequestInput requestInput, [FromQuery] bool isTemplate = false)
    {
        // Same guard as the other writes; templates get no exemption from it.
        this.AssertThatContextIsNotReadonly();
        // Like AddWorksiteConfiguration, this passes the context container plus the flag, not the
        // template container id.
        var output = await this.updateWorksiteConfiguration.Execute(worksiteId, configurationId, WorksiteConfigurationRequestInputMapping.ToUseCaseInput(requestInput), this.DataContainerId, isTemplate);
        
        // The use-case output is returned without a request-output mapping, unlike
        // GetWorksiteConfiguration.
        return Ok(output);
    }


    [HttpPut("{worksiteId}/reroutings/{reroutingId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult> UpdateWorksiteRerouting(Guid worksiteId, Guid reroutingId, [FromBody] WorksiteReroutingRequestInput requestInput)
    {
        this.AssertThatContextIsNotReadonly();
        // The body is mapped with the same input mapping used by AddWorksiteRerouting, so both
        // accept the same shape.
        await this.updateWorksiteRerouting.Execute(worksiteId, reroutingId, WorksiteReroutingRequestInputMapping.ToUseCaseInput(requestInput), this.DataContainerId);

        return Ok();
    }


    [HttpDelete("{worksiteId}/configurations/{configurationId}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult> DeleteWorksiteConfiguration(Guid worksiteId, Guid configurationId, [FromQuery] bool isTemplate = false)
    {
        this.AssertThatContextIsNotReadonly();
        // Uses the same container swap as GetWorksiteConfiguration, so a template delete targets
        // TemplateDataContainerId.
        await this.deleteWorksiteConfiguration.Execute(worksiteId, configurationId, isTemplate ? WorksiteConstants.TemplateDataContainerId : this.DataContainerId);
        return Ok();
    }

    [HttpDelete("{worksiteId}/configurations")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult> DeleteWorksiteConfigurations(Guid worksiteId, [FromQuery] List<Guid> ids, [FromQuery] bool isTemplate = false)
    {
        this.AssertThatContextIsNotReadonly();
        // The ids come from repeated query parameters, e.g. ?ids=a&ids=b, and are passed to the
        // use case in a single call; the template flag selects the container as in the single
        // delete.
        await this.deleteWorksiteConfigurations.Execute(worksiteId, ids, isTemplate ? WorksiteConstants.TemplateDataContainerId : this.DataContainerId);
        return Ok();
    }

    [HttpDelete("{worksiteId}/reroutings")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult> DeleteWorksiteReroutings(Guid worksiteId, [FromQuery] List<Guid> ids)
    {
        this.AssertThatContextIsNotReadonly();
        // Bulk rerouting delete follows the same query binding as bulk configuration delete,
        // without a template option.
        await this.deleteWorksiteReroutings.Execute(worksiteId, ids, this.DataContainerId);
        return Ok();
    }

    [HttpDelete("{id}")]
    [ProducesResponseType(200)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    [ProducesResponseType(500)]
    public async Task<ActionResult> Delete(Guid id)
    {
        this.AssertThatContextIsNotReadonly();
        // The route parameter here is named id rather than worksiteId; only the current container
        // is passed, with no user id.
        await this.deleteWorksite.Execute(id, this.DataContainerId);
        return Ok();
    }

    [HttpGet]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<IEnumerable<GetWorksitesOutput>>> GetWorksites([FromQuery]DateTime startDate, [FromQuery]DateTime endDate)
    {
        // Both dates are bound from the query string and passed unchanged, so any range checks
        // belong to the use case.
        var output = await getWorksites.Execute(startDate, endDate, this.DataContainerId);

        return Ok(output);
    }

    [HttpGet("export")]
    [ProducesResponseType(200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult<GetWorksitesForExportOutput>> GetWorksitesForExport([FromQuery] DateTime startDate, [FromQuery] DateTime endDate)
    {
        // Same date-range binding as GetWorksites, but the result is a single export object rather
        // than a list.
        GetWorksitesForExportOutput output = await getWorksitesForExport.Execute(startDate, endDate, this.DataContainerId);

        return Ok(output);
    }

    [ProducesResponseType(200)]
    [HttpGet("{worksiteId}/history")]
    public async Task<ActionResult<IEnumerable<GetWorksiteHistoriesOutput>>> GetWorksiteHistories(Guid worksiteId)
    {
        // Histories are read for the given worksite within the current container; there is no
        // read-only guard because nothing is written.
        var output = await this.getWorksiteHistories.Execute(worksiteId, this.DataContainerId);
        return Ok(output);
    }

    [HttpPost("{worksiteId}/clone")]
    [ProducesResponseType(201)]
    [ProducesResponseType(403)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<WorksiteOutput>> Clone(Guid worksiteId)
    {
        this.AssertThatContextIsNotReadonly();
        // The caller's id is passed so the clone is recorded against the current user.
        var result = await this.cloneWorksite.Execute(worksiteId, this.identityService.CurrentUserId, this.DataContainerId);

        // The Location points to the clone's own id from result, not to the source worksiteId.
        return Created($"/{ControllerRoute}/{result.Id}", result);
    }

    // This action needs to be called by our own service in order to notify the configuration to systems
    // thanks to m2m in the backend. A frontal target would consequently be required for every call. We do not
    // have this target.
    [AllowAnonymous]
    [HttpGet("extended")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<GetWorksitesExtendedOutput>>> GetWorksitesExtended([FromQuery] DateTime startDate,
        [FromQuery] DateTime endDate, [FromQuery] IEnumerable<SystemStatus> systemStatus)
    {
        // The statuses come from repeated systemStatus query values; DataContainerId is still
        // resolved from the context getter even though the action allows anonymous access.
        var output = await getWorksitesExtended.Execute(startDate, endDate, systemStatus, DataContainerId);
        // The sequence is materialized with ToList before the presenter formats its custom fields,
        // so the use case's output is enumerated exactly once, here.
        return Ok(GetWorksitesExtendedOutputPresenter.FormatCustomFieldsOutputs(output.ToList()));
    }

    [HttpGet("{worksiteId}/conflicts")]
    [ProducesResponseType(200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult<WorksiteConflictsOutput>> GetConflicts(Guid worksiteId)
    {
        // Conflicts are computed for one worksite within the current container and returned
        // without a mapping step.
        var output = await this.getWorksiteConflicts.Execute(worksiteId, this.DataContainerId);
        return Ok(output);
    }
    
    /// <summary>
    /// Shared guard for every write action; it must come first in each action so that a read-only
    /// context throws before any use case is invoked.
    /// </summary>
    private void AssertThatContextIsNotReadonly()
    {
        if (this.IsReadonly)
        {
            // Throwing, rather than returning a result, lets the guard stop the calling action
            // from a single line at its start.
            throw new ForbiddenException("The application is read only");
        }
    }

}
