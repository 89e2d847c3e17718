/*
 * Serves custom-field settings for worksites and for configurations under
 * api/aqdvud.worksites/custom-fields-settings. Each GET action runs its own use case and passes
 * the result through the same mapping. That mapping copies each setting and parses its Value from
 * a JSON string into an object, so the reply carries the value as nested JSON rather than as
 * quoted text.
 */
using Microsoft.AspNetCore.Mvc;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;
using System.Text.Json;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

[ApiController]
[Route("api/aqdvud.worksites/custom-fields-settings")]
[ApiExplorerSettings(GroupName = ApiConsts.WorksitesV1GroupName)]
public class CustomFieldSettingController : ControllerBase
{
    private readonly IGetWorksiteCustomFieldsSettings getWorksiteCustomFieldsSettings;
    private readonly IGetConfigurationCustomFieldsSettings getConfigurationCustomFieldsSettings;

    public CustomFieldSettingController(
        IGetWorksiteCustomFieldsSettings getWorksiteCustomFieldsSettings,
        IGetConfigurationCustomFieldsSettings getConfigurationCustomFieldsSettings)
    {
        this.getWorksiteCustomFieldsSettings = getWorksiteCustomFieldsSettings;
        this.getConfigurationCustomFieldsSettings = getConfigurationCustomFieldsSettings;
    }

    [HttpGet("worksites")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<GetCustomFieldsSettingsRequestOutput>>> GetWorksiteCustomFieldsSettings()
    {
        var response = await this.getWorksiteCustomFieldsSettings.Execute();

        return Ok(response.ToRequestOutputs());
    }
    [HttpGet("configurations")]
    [ProducesResponseType(200)]
    public async Task<ActionResult<IEnumerable<GetCustomFieldsSettingsRequestOutput>>> GetConfigurationCustomFieldsSettings()
    {
        var response = await this.getConfigurationCustomFieldsSettings.Execute();

        return Ok(response.ToRequestOutputs());
    }
}

/// <summary>
/// Reply shape for one setting. Value holds the parsed JSON, which System.Text.Json produces as a
/// JsonElement and writes back out as the same JSON.
/// </summary>
public class GetCustomFieldsSettingsRequestOutput
{
    public string Id { get; set; } = null!;
    public string Label { get; set; } = null!;
    public string Type { get; set; } = null!;
    public int? Size { get; set; }
    public object Value { get; set; } = null!;
}

public static class GetCustomFieldsSettingsRequestOutputMapping
{
    public static GetCustomFieldsSettingsRequestOutput ToRequestOutput(
        this GetCustomFieldsSettingsOutput output)
    {
        // A stored value of "[1,2]" becomes the array [1,2] in the reply. Malformed JSON throws
        // JsonException and fails the whole request. The literal text null yields a null Value.
        return new GetCustomFieldsSettingsRequestOutput
        {
            Id = output.Id,
            Label = output.Label,
            Type = output.Type,
            Size = output.Size,
            Value = JsonSerializer.Deserialize<object>(output.Value)!
        };
    }

    public static List<GetCustomFieldsSettingsRequestOutput> ToRequestOutputs(
        this IEnumerable<GetCustomFieldsSettingsOutput> output)
    {
        // ToList runs the mapping at once, so a parse error surfaces inside the action rather than
        // while the response is being written.
        return output.Select(o => o.ToRequestOutput()).ToList();
    }
}
