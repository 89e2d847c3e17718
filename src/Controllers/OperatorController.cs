/*
 * Serves the list of operators as a single GET that returns whatever the IGetOperators use case
 * yields, wrapped in 200 OK.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/operators")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class OperatorController : ControllerBase
{
    private readonly IGetOperators getOperator;

    public OperatorController(IGetOperators getOperator)
    {
        this.getOperator = getOperator;
    }

    [HttpGet]
    [ProducesResponseType(StatusCodes.Status200OK)]
    [ProducesResponseType(StatusCodes.Status404NotFound)]
    public async Task<ActionResult<List<OperatorModel>>> GetOperators()
    {
        // The result is passed straight through with no filtering or reshaping; an empty sequence
        // still produces 200 with an empty list.
        IEnumerable<OperatorModel> operators = await getOperator.Execute();
        return Ok(operators);
    }
}
