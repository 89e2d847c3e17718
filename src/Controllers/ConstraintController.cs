/*
 * Lists the constraints of an asset type over GET api/aqdvud.worksites/constraints. When an asset
 * id is also given, the list is narrowed to the ids the asset-level filter keeps.
 */
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/constraints")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class ConstraintController : ControllerBase
{
    private readonly IGetConstraintsByAssetTypeId getConstraintsByAssetTypeId;
    private readonly IGetConstraintsByAssetId getConstraintsByAssetId;

    public ConstraintController(
        IGetConstraintsByAssetTypeId getConstraintsByAssetTypeId,
        IGetConstraintsByAssetId getConstraintsByAssetId)
    {
        this.getConstraintsByAssetTypeId = getConstraintsByAssetTypeId;
        this.getConstraintsByAssetId = getConstraintsByAssetId;
    }

    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<GetConstraintsByAssetTypeIdOutput>>> GetConstraintsByAssetTypeId(
    int assetTypeId,
    Guid? assetId = null)
    {
        var response = await this.getConstraintsByAssetTypeId.Execute(assetTypeId);

        // Filtering is skipped when no asset id is given or the list is empty. Example: the list
        // has constraints 1, 2, 3 and one without an id, and the filter keeps {2}. Only constraint
        // 2 is returned, and the one without an id is dropped as well.
        if (assetId != null && response.Any())
        {
            // Only non-null ids are passed to the filter. The query is lazy, so it reads the
            // response sequence when it is enumerated.
            var constraintIds = response
                .Where(c => c.Id != null)
                .Select(d => d.Id!.Value);

            var filteredContraintIds = this.getConstraintsByAssetId.GetFilteredConstraintList(assetId.Value, constraintIds);
            response = response.Where(x => x.Id != null && filteredContraintIds.Contains(x.Id!.Value));
        }

        return Ok(response);
    }
}
