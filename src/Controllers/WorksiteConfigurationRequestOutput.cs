/*
 * Reply shapes for worksite configurations and the mappings that build them from use-case outputs.
 * The add reply echoes the fields with an Id and a ForceWorksiteToInactive flag, while the get
 * reply carries a full asset in place of AssetId. Both map custom fields through
 * ToCustomFieldRequestOutputs and keep a null list null.
 */
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class AddWorksiteConfigurationRequestOutput
{
    public Guid Id { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid AssetId { get; set; }
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    public IEnumerable<CustomFieldRequestOutput>? CustomFields { get; set; }

    /// <summary>
    /// Copied from the add use case's output; this type neither sets nor computes it.
    /// </summary>
    public bool ForceWorksiteToInactive { get; set; }
}

public static class AddWorksiteConfigurationRequestOutputMapping
{
    public static AddWorksiteConfigurationRequestOutput ToRequestOutput(
        this AddWorksiteConfigurationOutput usecaseOutput)
    {
        return new AddWorksiteConfigurationRequestOutput
        {
            Id = usecaseOutput.Id,
            StartDate = usecaseOutput.StartDate,
            EndDate = usecaseOutput.EndDate,
            AssetId = usecaseOutput.AssetId,
            Label = usecaseOutput.Label,
            Value = usecaseOutput.Value,
            UnitId = usecaseOutput.UnitId,
            ConstraintId = usecaseOutput.ConstraintId,
            CustomFields = usecaseOutput.CustomFields?.ToCustomFieldRequestOutputs(),
            ForceWorksiteToInactive = usecaseOutput.ForceWorksiteToInactive
        };
    }
}

public class GetWorksiteConfigurationRequestOutput
{
    public Guid Id { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>
    /// Holds the whole asset rather than an id, unlike the add reply. The mapping assigns the use
    /// case's value directly.
    /// </summary>
    public AssetOutput Asset { get; set; } = null!;
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }

    public IEnumerable<CustomFieldRequestOutput>? CustomFields { get; set; }
}

public static class GetWorksiteConfigurationRequestOutputMapping
{
    public static GetWorksiteConfigurationRequestOutput ToRequestOutput(
        this GetWorksiteConfigurationOutput usecaseOutput)
    {
        return new GetWorksiteConfigurationRequestOutput
        {
            Id = usecaseOutput.Id,
            StartDate = usecaseOutput.StartDate,
            EndDate = usecaseOutput.EndDate,
            Asset = usecaseOutput.Asset,
            Label = usecaseOutput.Label,
            Value = usecaseOutput.Value,
            UnitId = usecaseOutput.UnitId,
            ConstraintId = usecaseOutput.ConstraintId,
            CustomFields = usecaseOutput.CustomFields?.ToCustomFieldRequestOutputs()
        };
    }
}
