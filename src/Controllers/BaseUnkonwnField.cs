using System.Text.Json.Serialization;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

/// <summary>
/// Base of unknown-field reports. Category is fixed by each subclass, so callers can tell worksite
/// from configuration entries without a type check. The derived types are listed so that a reply
/// writes each entry's subclass members, not only the base's.
/// </summary>
[JsonDerivedType(typeof(WorksiteUnknownFieldDto), nameof(CustomFieldCategoryDto.Worksite))]
[JsonDerivedType(typeof(WorksiteConfigurationUnknownFieldDto), nameof(CustomFieldCategoryDto.Configuration))]
public abstract class BaseUnknownFieldDto
{
    public string? WorksiteId { get; set; }
    public abstract CustomFieldCategoryDto Category { get; }
}

public class CustomFieldDto
{
    public string? Id { get; set; }
    public string Value { get; set; } = null!;
}
