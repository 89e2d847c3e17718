/*
 * Data contracts for synchronizing worksites with an external application.
 * WorksiteToSynchronizedDto comes in with optional nested configurations and custom fields.
 * SynchronizationResultDto goes out with added, updated and deleted worksite ids, unknown-field
 * reports and logs, and its subclass also lists inactive worksites. ExternalApplicationProfiles
 * maps these types to and from the use-case types.
 */
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class SynchronizationLogDto
{
    public string? WorksiteId { get; set; }
    public SynchronizationLogSeverityDto Severity { get; set; }
    public string Message { get; set; } = null!;
}

public class SynchronizationResultDto
{
    public IReadOnlyCollection<string> AddedWorksitesIds { get; set; } = null!;
    public IReadOnlyCollection<string> UpdatedWorksitesIds { get; set; } = null!;
    public IReadOnlyCollection<string> DeletedWorksitesIds { get; set; } = null!;
    /// <summary>
    /// Typed as the abstract base so that the JsonDerivedType attributes on it make
    /// System.Text.Json write each entry's subclass members along with a type discriminator.
    /// </summary>
    public IReadOnlyCollection<BaseUnknownFieldDto> UnknownFields { get; set; } = null!;
    public IReadOnlyCollection<SynchronizationLogDto> Logs { get; set; } = null!;
}

public class SynchronizeWorksitesAndConfigurationsResultDto : SynchronizationResultDto
{
    public IReadOnlyCollection<string> InactiveWorksites { get; set; } = null!;
}

public class WorksiteConfigurationCustomFieldDto
{
    public WorksiteConfigurationDto WorksiteConfiguration
    { get; set; } = null!;
    public IReadOnlyCollection<CustomFieldDto> UnknownFields
    { get; set; } = null!;
}

public class WorksiteConfigurationDto
{
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid AssetId { get; set; }
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    public List<CustomFieldDto>? CustomFields { get; set; }
}

public class WorksiteConfigurationUnknownFieldDto : BaseUnknownFieldDto
{
    /// <summary>
    /// Fixed by the type, so every configuration report states Configuration whatever was mapped
    /// into it. Because it is get-only, System.Text.Json does not read it from input.
    /// </summary>
    public override CustomFieldCategoryDto Category => CustomFieldCategoryDto.Configuration;

    /// <summary>
    /// One entry per configuration, each pairing the configuration with the custom fields that were
    /// not recognised for it.
    /// </summary>
    public IReadOnlyCollection<WorksiteConfigurationCustomFieldDto> UnknownFields
    { get; set; } = null!;
}

public class WorksiteToSynchronizedDto
{
    public string Id { get; set; } = null!;
    public string Name { get; set; } = null!;
    public string Code { get; set; } = null!;
    public int? OperatorId { get; set; }
    public int? ReasonId { get; set; }
    public string? CustomReason { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public string Description { get; set; } = null!;

    /// <summary>
    /// Both lists may be absent, so a worksite can be sent without configurations or custom fields.
    /// </summary>
    public List<WorksiteConfigurationDto>? Configurations { get; set; }

    public List<CustomFieldDto>? CustomFields { get; set; }
}

public class WorksiteUnknownFieldDto : BaseUnknownFieldDto
{
    public override CustomFieldCategoryDto Category => CustomFieldCategoryDto.Worksite;

    public IReadOnlyCollection<CustomFieldDto> UnknownFields { get; set; } = null!;
}
