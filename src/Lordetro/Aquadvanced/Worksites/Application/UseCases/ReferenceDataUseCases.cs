/*
 * Answers the reference-data queries from the ReferenceData held by the worksite memory store. One
 * class implements every query interface explicitly, which lets several interfaces each have their
 * own Execute with the same signature; callers reach them only through the interface. Nothing is
 * awaited, and each result is wrapped in a completed task with Task.FromResult.
 */
using AutoMapper;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.UseCases;

public interface IGetSelectableAssets
{
    Task<IEnumerable<SelectableAssetOutput>> Execute(int dataContainerId);
}

public interface IGetAssetTypes
{
    Task<IEnumerable<AssetTypeModel>> Execute();
}

public interface IGetOperators
{
    Task<IEnumerable<OperatorModel>> Execute();
}

public interface IGetReasons
{
    Task<IEnumerable<ReasonModel>> Execute();
}

public interface IGetStatus
{
    Task<IEnumerable<StatusModel>> Execute();
}

public interface IGetUnits
{
    Task<IEnumerable<UnitModel>> Execute();
}

public interface IGetConstraintsByAssetTypeId
{
    Task<IEnumerable<GetConstraintsByAssetTypeIdOutput>> Execute(int assetTypeId);
}

public interface IGetConstraintsByAssetId
{
    /// <summary>
    /// Keeps those of the given constraint ids that apply to the asset.
    /// </summary>
    IEnumerable<int> GetFilteredConstraintList(Guid assetId, IEnumerable<int> constraintIds);
}

public interface IGetWorksiteCustomFieldsSettings
{
    Task<IEnumerable<GetCustomFieldsSettingsOutput>> Execute();
}

public interface IGetConfigurationCustomFieldsSettings
{
    Task<IEnumerable<GetCustomFieldsSettingsOutput>> Execute();
}

public class AssetOutput
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public int AssetTypeId { get; set; }
}

/// <summary>
/// Adds no members to AssetOutput and only gives the selectable-asset query a result type of its
/// own.
/// </summary>
public class SelectableAssetOutput : AssetOutput;

public class AssetTypeModel
{
    public int Id { get; set; }
    public string Label { get; set; } = null!;
}

public class OperatorModel
{
    public int Id { get; set; }
    public string Label { get; set; } = null!;
}

public class ReasonModel
{
    public int Id { get; set; }
    public string Label { get; set; } = null!;
}

public class StatusModel
{
    public int Id { get; set; }
    public string Label { get; set; } = null!;
    public SystemStatus SystemStatus { get; set; }
}

public class UnitModel
{
    public int Id { get; set; }
    public string Label { get; set; } = null!;
}

public class GetConstraintsByAssetTypeIdOutput
{
    public int? Id { get; set; }
    public string Label { get; set; } = null!;
    public int AssetTypeId { get; set; }
}

public class GetCustomFieldsSettingsOutput
{
    public string Id { get; set; } = null!;
    public string Label { get; set; } = null!;
    public string Type { get; set; } = null!;
    public int? Size { get; set; }

    /// <summary>
    /// The setting's JSON value as text, such as the options of a list.
    /// </summary>
    public string Value { get; set; } = null!;
}

internal class ReferenceDataUseCases : IGetSelectableAssets, IGetAssetTypes, IGetOperators, IGetReasons, IGetStatus,
    IGetUnits, IGetConstraintsByAssetTypeId, IGetConstraintsByAssetId, IGetWorksiteCustomFieldsSettings,
    IGetConfigurationCustomFieldsSettings
{
    private readonly ReferenceData referenceData;
    private readonly IMapper mapper;

    public ReferenceDataUseCases(WorksiteMemoryStore store, IMapper mapper)
    {
        // The ReferenceData object is read once here, and every query uses that same instance.
        this.referenceData = store.ReferenceData;
        this.mapper = mapper;
    }

    /// <summary>
    /// Keeps only assets whose DataContainerId equals the one asked for, then maps them to the
    /// output type.
    /// </summary>
    Task<IEnumerable<SelectableAssetOutput>> IGetSelectableAssets.Execute(int dataContainerId) =>
        Task.FromResult(this.mapper.Map<IEnumerable<SelectableAssetOutput>>(
            this.referenceData.Assets.Where(asset => asset.DataContainerId == dataContainerId)));

    /// <summary>
    /// Returns the reference list itself, not a copy, as do the operator, reason, status and unit
    /// queries below.
    /// </summary>
    Task<IEnumerable<AssetTypeModel>> IGetAssetTypes.Execute() => Task.FromResult<IEnumerable<AssetTypeModel>>(this.referenceData.AssetTypes);

    Task<IEnumerable<OperatorModel>> IGetOperators.Execute() => Task.FromResult<IEnumerable<OperatorModel>>(this.referenceData.Operators);

    Task<IEnumerable<ReasonModel>> IGetReasons.Execute() => Task.FromResult<IEnumerable<ReasonModel>>(this.referenceData.Reasons);

    Task<IEnumerable<StatusModel>> IGetStatus.Execute() => Task.FromResult<IEnumerable<StatusModel>>(this.referenceData.Statuses);

    Task<IEnumerable<UnitModel>> IGetUnits.Execute() => Task.FromResult<IEnumerable<UnitModel>>(this.referenceData.Units);

    /// <summary>
    /// The Where is lazy, so the filter runs each time the caller enumerates the result.
    /// </summary>
    Task<IEnumerable<GetConstraintsByAssetTypeIdOutput>> IGetConstraintsByAssetTypeId.Execute(int assetTypeId) =>
        Task.FromResult(this.referenceData.Constraints.Where(constraint => constraint.AssetTypeId == assetTypeId));

    /// <summary>
    /// Intersect keeps the given ids in their order, drops repeats and keeps only ids the asset
    /// allows, while an unknown asset gives an empty list. For example, ids 3, 1, 3, 7 against an
    /// asset allowing 1 and 3 give 3, 1.
    /// </summary>
    IEnumerable<int> IGetConstraintsByAssetId.GetFilteredConstraintList(Guid assetId, IEnumerable<int> constraintIds) =>
        constraintIds.Intersect(this.referenceData.Assets.FirstOrDefault(asset => asset.Id == assetId)?.ConstraintIds ?? []).ToList();

    /// <summary>
    /// Settings are mapped to output objects whose Value is text, and the configuration query below
    /// does the same for configuration settings.
    /// </summary>
    Task<IEnumerable<GetCustomFieldsSettingsOutput>> IGetWorksiteCustomFieldsSettings.Execute() =>
        Task.FromResult(this.mapper.Map<IEnumerable<GetCustomFieldsSettingsOutput>>(this.referenceData.WorksiteCustomFieldSettings));

    Task<IEnumerable<GetCustomFieldsSettingsOutput>> IGetConfigurationCustomFieldsSettings.Execute() =>
        Task.FromResult(this.mapper.Map<IEnumerable<GetCustomFieldsSettingsOutput>>(this.referenceData.ConfigurationCustomFieldSettings));
}
