/*
 * Request body for a worksite configuration, together with its one-way mapping to the use-case
 * input, which copies each field by name.
 */
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class WorksiteConfigurationRequestInput
{
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid AssetId { get; set; }
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    public IEnumerable<CustomFieldRequestInput>? CustomFields { get; set; }
}

public static class WorksiteConfigurationRequestInputMapping
{
    public static WorksiteConfigurationInput ToUseCaseInput(
        this WorksiteConfigurationRequestInput requestInput)
    {
        // A missing custom-field list stays null instead of becoming empty. Entries that are
        // present go through their own ToUseCaseInput mapping.
        return new WorksiteConfigurationInput
        {
            StartDate = requestInput.StartDate,
            EndDate = requestInput.EndDate,
            AssetId = requestInput.AssetId,
            Label = requestInput.Label,
            Value = requestInput.Value,
            UnitId = requestInput.UnitId,
            ConstraintId = requestInput.ConstraintId,
            CustomFields = requestInput.CustomFields?.ToUseCaseInput()
        };
    }
}
