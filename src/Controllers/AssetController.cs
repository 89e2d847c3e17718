/*
 * Serves the selectable assets of one data container over GET api/aqdvud.worksites/assets. The use
 * case gets the container id from the worksite context when a getter is registered, and a default
 * id otherwise.
 */
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application;
using Lordetro.Aquadvanced.Worksites.Application.Management;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/assets")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class AssetController : ControllerBase
{
    /// <summary>
    /// Optional, unlike the use case, so the controller still works in a host that registers no
    /// worksite context.
    /// </summary>
    private readonly IWorksiteContextGetter? worksiteContextGetter;
    private readonly IGetSelectableAssets getSelectableAssets;

    public AssetController(
       IGetSelectableAssets getSelectableAssets)
    {
        this.getSelectableAssets = getSelectableAssets;
    }

    /// <summary>
    /// The framework uses this constructor; without a registered worksite context getter it is
    /// left null.
    /// </summary>
    [ActivatorUtilitiesConstructor]
    public AssetController(
        IGetSelectableAssets getSelectableAssets,
        IWorksiteContextGetter? worksiteContextGetter = null):
        this(getSelectableAssets)
    {
        this.worksiteContextGetter = worksiteContextGetter;
    }

    /// <summary>
    /// Computed on each call rather than stored. With a getter, the context's current id is used;
    /// without one, WorksiteConstants.DefaultDataContainerId is used.
    /// </summary>
    private int DataContainerId => this.worksiteContextGetter?.DataContainerId ?? WorksiteConstants.DefaultDataContainerId;

    [HttpGet]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<SelectableAssetOutput>>> GetSelectableAssets()
    {
        // The use case's result is returned with status 200 exactly as given, with no filtering or
        // mapping here.
        var response = await this.getSelectableAssets.Execute(this.DataContainerId);

        return this.Ok(response);
    }
}
