/*
 * Declares the contracts of the worksite use cases and the shapes of the data they take in and
 * give back. Inputs carry ids of reference data and custom fields as an id with a text value.
 * Outputs come in several widths, from a short list entry to the full worksite with
 * configurations, custom fields and its external source.
 */
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.UseCases;

public interface ICreateWorksite
{
    Task<WorksiteOutput> Execute(CreateWorksiteInput input, Guid userId, int dataContainerId);
}

public interface IGetWorksite
{
    Task<WorksiteOutput> Execute(Guid worksiteId, int dataContainerId);
}

public interface IUpdateWorksite
{
    Task Execute(Guid worksiteId, UpdateWorksiteInput input, Guid userId, int dataContainerId);
}

public interface IDeleteWorksite
{
    Task Execute(Guid worksiteId, int dataContainerId);
}

public interface ICloneWorksite
{
    Task<WorksiteOutput> Execute(Guid worksiteId, Guid userId, int dataContainerId);
}

public interface IGetWorksites
{
    Task<IEnumerable<GetWorksitesOutput>> Execute(DateTime startDate, DateTime endDate, int dataContainerId);
}

public interface IGetWorksiteHistories
{
    Task<IEnumerable<GetWorksiteHistoriesOutput>> Execute(Guid worksiteId, int dataContainerId);
}

public interface IGetWorksitesForExport
{
    Task<GetWorksitesForExportOutput> Execute(DateTime startDate, DateTime endDate, int dataContainerId);
}

public interface IGetWorksitesExtended
{
    /// <summary>
    /// Takes system statuses rather than status ids, and StatusModel links each status to its
    /// SystemStatus.
    /// </summary>
    Task<IEnumerable<GetWorksitesExtendedOutput>> Execute(DateTime startDate, DateTime endDate, IEnumerable<SystemStatus> systemStatuses, int dataContainerId);
}

/// <summary>
/// Id names a custom field setting, and the synchronization reports fields whose id matches none.
/// </summary>
public class CustomFieldInput
{
    public string Id { get; set; } = null!;
    /// <summary>
    /// Kept as text on input, while outputs carry it as nullable text or, in the extended listing,
    /// as any object.
    /// </summary>
    public string Value { get; set; } = null!;
}

public class CustomFieldOutput
{
    public string Id { get; set; } = null!;

    /// <summary>
    /// The type of the field's setting, such as "text" or "list".
    /// </summary>
    public string Type { get; set; } = null!;
    public string? Value { get; set; }
}

/// <summary>
/// Also the base of WorksiteToSynchronized, so a property added here also becomes part of what
/// external applications send.
/// </summary>
public class CreateWorksiteInput
{
    public string Name { get; set; } = null!;
    public string? Code { get; set; }
    public int? OperatorId { get; set; }
    public int? ReasonId { get; set; }
    public string? CustomReason { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public string? Description { get; set; }
    public IEnumerable<CustomFieldInput>? CustomFields { get; set; }
}

public class UpdateWorksiteInput : CreateWorksiteInput
{
    /// <summary>
    /// Only updates carry IsActive, so a created worksite takes no active flag from its input.
    /// </summary>
    public bool IsActive { get; set; }
}

/// <summary>
/// Configurations here use WorksiteConfigurationOutput, which gives the asset as AssetId only.
/// </summary>
public class WorksiteOutput
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public string? Code { get; set; }
    public int? OperatorId { get; set; }
    public int? ReasonId { get; set; }
    public string? CustomReason { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public string? Description { get; set; }
    public List<WorksiteConfigurationOutput> Configurations { get; set; } = [];
    public List<WorksiteReroutingOutput> Reroutings { get; set; } = [];
    public List<CustomFieldOutput> CustomFields { get; set; } = [];
    /// <summary>
    /// Set for worksites created by synchronization, which records in these fields the sending
    /// application's name and the worksite's id in that application.
    /// </summary>
    public string? ExternApplication { get; set; }
    public string? ExternId { get; set; }
    public bool IsActive { get; set; }
}

public class GetWorksitesOutput
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public string? Code { get; set; }
    /// <summary>
    /// A short form of the worksite with no configurations or custom fields.
    /// </summary>
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public bool IsActive { get; set; }
}

public class GetWorksiteHistoriesOutput
{
    public DateTime Date { get; set; }
    public Guid UserId { get; set; }
    public string Name { get; set; } = null!;
    public int StatusId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}

/// <summary>
/// Wraps the list in an object rather than returning it bare as IGetWorksites does.
/// </summary>
public class GetWorksitesForExportOutput
{
    public List<WorksiteOutput> Worksites { get; set; } = [];
}

public class GetWorksitesExtendedOutput
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public string? Code { get; set; }
    public int? OperatorId { get; set; }
    public int? ReasonId { get; set; }
    public string? CustomReason { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public string? Description { get; set; }
    public string? ExternApplication { get; set; }
    public string? ExternId { get; set; }
    /// <summary>
    /// Custom fields here use GetWorksitesExtendedCustomFieldOutput, whose Value is an object
    /// rather than text.
    /// </summary>
    public List<GetWorksitesExtendedCustomFieldOutput> CustomFields { get; set; } = [];
    public List<GetWorksitesExtendedConfigurationOutput> Configurations { get; set; } = [];
}

public class GetWorksitesExtendedConfigurationOutput
{
    public Guid Id { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid AssetId { get; set; }
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    public List<GetWorksitesExtendedCustomFieldOutput> CustomFields { get; set; } = [];
}

public class GetWorksitesExtendedCustomFieldOutput
{
    public string Id { get; set; } = null!;
    public string Type { get; set; } = null!;

    /// <summary>
    /// The value as stored, which the presenter may replace with a list entry.
    /// </summary>
    public object? Value { get; set; }
}
