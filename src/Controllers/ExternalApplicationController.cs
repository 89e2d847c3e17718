/*
 * Receives worksite lists that external applications push for synchronization, over two POST
 * endpoints. Each endpoint follows the same path. It maps the incoming DTO collection to domain
 * WorksiteToSynchronized objects with AutoMapper and passes them, with the application name taken
 * from the route, to a synchronization use case. It then maps the returned SynchronizationResult
 * back into a response DTO wrapped in 200 OK. The second endpoint also forwards a start and end
 * date to its use case.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

/// <summary>
/// With [ApiController], the collection parameters bind from the request body and the DateTime
/// parameters, which are absent from the route, bind from the query string; invalid model state
/// yields the declared 400 before an action runs.
/// </summary>
[ApiController]
[Route("api/aqdvud.worksites/external")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class ExternalApplicationController : ControllerBase
{
    private readonly ISynchronizeWorksite synchronizeWorksite;
    /// <summary>
    /// Two separate use cases, one per endpoint; neither endpoint calls the other's.
    /// </summary>
    private readonly ISynchronizeWorksitesAndConfigurations synchronizeWorksitesAndConfigurations;
    private readonly AutoMapper.IMapper mapper;

    public ExternalApplicationController(
        ISynchronizeWorksite synchronizeWorksite,
        ISynchronizeWorksitesAndConfigurations synchronizeWorksitesAndConfigurations,
        AutoMapper.IMapper mapper)
    {
        this.synchronizeWorksite = synchronizeWorksite;
        this.synchronizeWorksitesAndConfigurations = synchronizeWorksitesAndConfigurations;
        this.mapper = mapper;
    }

    [HttpPost("synchronize/{applicationName}")]
    [Produces(typeof(SynchronizationResultDto))]
    [ProducesResponseType(200)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<ActionResult<SynchronizationResultDto>> Synchronize(
        string applicationName,
        IReadOnlyCollection<WorksiteToSynchronizedDto> workSites)
    {
        // The mapping to domain objects has to come first because the use case takes
        // WorksiteToSynchronized, not the transport DTO.
        var requests = mapper.Map<IReadOnlyCollection<WorksiteToSynchronized>>(workSites);
        SynchronizationResult synchronizationResult = await synchronizeWorksite.Synchronize(applicationName, requests);

        return Ok(mapper.Map<SynchronizationResultDto>(synchronizationResult));
    }

    [HttpPost("SynchronizeWorksitesAndConfigurations/{applicationName}")]
    [Produces(typeof(SynchronizationResultDto))]
    [ProducesResponseType(200)]
    [ProducesResponseType(StatusCodes.Status400BadRequest)]
    public async Task<ActionResult<SynchronizeWorksitesAndConfigurationsResultDto>> SynchronizeWorksitesAndConfigurations(
        string applicationName,
        DateTime startDate,
        DateTime endDate,
        IReadOnlyCollection<WorksiteToSynchronizedDto> workSites)
    {
        var requests = mapper.Map<IReadOnlyCollection<WorksiteToSynchronized>>(workSites);
        // The date range is passed through unchanged; this action does not check that startDate
        // precedes endDate.
        SynchronizationResult synchronizationResult = await synchronizeWorksitesAndConfigurations.Synchronize(applicationName, startDate, endDate, requests);

        // The same SynchronizationResult type is mapped here to a different response DTO than in
        // Synchronize, so the mapper needs a mapping for this pair.
        return Ok(mapper.Map<SynchronizeWorksitesAndConfigurationsResultDto>(synchronizationResult));
    }
}
