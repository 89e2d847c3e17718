/*
 * Exposes GET api/aqdvud.worksites/asset-types. It runs the asset-type use case with no arguments
 * and returns its models unchanged with status 200.
 */
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/asset-types")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class AssetTypeController : ControllerBase
{
    private readonly IGetAssetTypes getAssetTypes;

    public AssetTypeController(
       IGetAssetTypes getAssetTypes)
    {
        this.getAssetTypes = getAssetTypes;
    }

    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<AssetTypeModel>>> GetAssetTypes()
    {
        var response = await this.getAssetTypes.Execute();

        return this.Ok(response);
    }
}
