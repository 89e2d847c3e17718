/*
 * Serves the list of units through one GET that returns the IGetUnits use case result unchanged,
 * wrapped in 200 OK.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/units")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class UnitController : ControllerBase
{
    private readonly IGetUnits getUnits;

    public UnitController(IGetUnits getUnits)
    {
        this.getUnits = getUnits;
    }

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    public async Task<ActionResult<List<UnitModel>>> GetUnits()
    {
        // No mapping or filtering is applied, and an empty sequence produces 200 with an empty
        // list.
        IEnumerable<UnitModel> units = await getUnits.Execute();
        return Ok(units);
    }
}
