/*
 * Serves the list of reasons through one GET that forwards the IGetReasons use case result
 * unchanged in a 200 OK response.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/reasons")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class ReasonController : ControllerBase
{
    private readonly IGetReasons getReasons;

    public ReasonController(IGetReasons getReasons)
    {
        this.getReasons = getReasons;
    }

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<List<ReasonModel>>> GetReasons()
    {
        // No mapping step here: the ReasonModel objects from the use case are serialized as they
        // are, and an empty result still returns 200.
        IEnumerable<ReasonModel> reasons = await getReasons.Execute();
        return Ok(reasons);
    }
}
