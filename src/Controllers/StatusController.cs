/*
 * Serves the list of statuses as one GET that hands back the IGetStatus use case result unchanged
 * in a 200 OK response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/status")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class StatusController : ControllerBase
{
    private readonly IGetStatus getStatus;

    public StatusController(IGetStatus getStatus)
    {
        this.getStatus = getStatus;
    }

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<List<StatusModel>>> GetStatus()
    {
        // The sequence is returned as-is; an empty result still yields 200 with an empty list
        // rather than 404.
        IEnumerable<StatusModel> status = await getStatus.Execute();
        return Ok(status);
    }
}
