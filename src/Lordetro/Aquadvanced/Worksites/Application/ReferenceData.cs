/*
 * Holds the reference lists that worksites and their configurations are checked against and that
 * the reference-data queries return. Each list starts empty, so one that is never set reads as
 * empty, not null.
 */
using System.Text.Json;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.Application;

/// <summary>
/// The reference data that worksites are checked against, read from ReferenceData.json.
/// </summary>
internal class ReferenceData
{
    public List<AssetTypeModel> AssetTypes { get; set; } = [];
    public List<Asset> Assets { get; set; } = [];
    public List<GetConstraintsByAssetTypeIdOutput> Constraints { get; set; } = [];
    public List<UnitModel> Units { get; set; } = [];
    public List<OperatorModel> Operators { get; set; } = [];
    public List<ReasonModel> Reasons { get; set; } = [];
    public List<StatusModel> Statuses { get; set; } = [];
    public List<CustomFieldSetting> WorksiteCustomFieldSettings { get; set; } = [];
    public List<CustomFieldSetting> ConfigurationCustomFieldSettings { get; set; } = [];
}

internal class Asset
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public int AssetTypeId { get; set; }
    /// <summary>
    /// An asset is selectable only in this data container, and both the template checks and the
    /// selectable-asset query filter on it.
    /// </summary>
    public int DataContainerId { get; set; }

    /// <summary>
    /// The constraints that may be put on this asset.
    /// </summary>
    public List<int> ConstraintIds { get; set; } = [];
}

internal class CustomFieldSetting
{
    public string Id { get; set; } = null!;
    public string Label { get; set; } = null!;
    public string Type { get; set; } = null!;
    public int? Size { get; set; }
    /// <summary>
    /// Kept as a raw JSON element, so a setting's value can take any JSON shape.
    /// </summary>
    public JsonElement Value { get; set; }
}
