/*
 * Manages worksite templates, which are ordinary Worksite objects told apart only by holding the
 * template data container id. Creating a template maps a worksite into a new Worksite, moves it to
 * the template container, gives it a history entry and adds it to the store; listing, checking and
 * deleting look templates up in that container. Adding a template to a worksite first works out
 * which configurations cannot be added. It then copies the rest onto the worksite over the
 * worksite's period and lets the store make the worksite inactive on conflict. Every operation
 * runs its body through store.Run.
 */
using AutoMapper;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.Management;

/// <summary>
/// A template is a copy of a worksite and its configurations, kept in the template data container.
/// </summary>
public interface IWorksiteTemplateManager
{
    Task<WorksiteTemplate> CreateWorksiteTemplateAsync(Guid worksiteId, Guid userId, int dataContainerId);

    Task<IReadOnlyCollection<WorksiteTemplate>> GetWorksiteTemplatesAsync();

    Task<IReadOnlyCollection<TemplateError>> GetTemplateConfigurationsThatCannotBeAddedToWorksiteAsync(Guid templateId, Guid worksiteId, int dataContainerId);

    Task<AddTemplateConfigurationToWorksiteOutput> AddTemplateConfigurationToWorksiteAsync(Guid templateId, Guid worksiteId, int dataContainerId);

    Task DeleteWorksiteTemplateAsync(Guid templateId);
}

/// <summary>
/// Template view built by ToTemplate, where CreatedBy and CreatedAt are read from the first history
/// entry of the template worksite.
/// </summary>
public class WorksiteTemplate
{
    public Guid Id { get; set; }
    public string Name { get; set; } = null!;
    public Guid CreatedBy { get; set; }
    public DateTime CreatedAt { get; set; }
    public List<WorksiteConfigurationOutput> Configurations { get; set; } = [];
}

/// <summary>
/// A template configuration that cannot be added to a worksite, and why.
/// </summary>
public class TemplateError
{
    public WorksiteConfigurationOutput Configuration { get; set; } = null!;
    public string Reason { get; set; } = null!;
}

public class AddTemplateConfigurationToWorksiteOutput
{
    public List<WorksiteConfigurationOutput> AddedConfigurations { get; set; } = [];
    public List<TemplateError> NotAddedConfigurations { get; set; } = [];
}

internal class WorksiteTemplateManager : IWorksiteTemplateManager
{
    private readonly WorksiteMemoryStore store;
    private readonly IMapper mapper;

    public WorksiteTemplateManager(WorksiteMemoryStore store, IMapper mapper)
    {
        this.store = store;
        this.mapper = mapper;
    }

    public Task<WorksiteTemplate> CreateWorksiteTemplateAsync(Guid worksiteId, Guid userId, int dataContainerId) => this.store.Run(() =>
    {
        // Mapping gives a new Worksite rather than the found one, so changing its data container
        // below leaves the source worksite where it was.
        var template = this.mapper.Map<Worksite>(this.store.Find(worksiteId, dataContainerId));
        template.DataContainerId = WorksiteConstants.TemplateDataContainerId;
        // ToTemplate reads Histories[0], so the template needs a history entry before it is turned
        // into the output below.
        WorksiteMemoryStore.AddHistory(template, userId);
        this.store.Worksites.Add(template);

        return this.ToTemplate(template);
    });

    public Task<IReadOnlyCollection<WorksiteTemplate>> GetWorksiteTemplatesAsync() => this.store.Run(() =>
        (IReadOnlyCollection<WorksiteTemplate>)this.store.Worksites
            .Where(worksite => worksite.DataContainerId == WorksiteConstants.TemplateDataContainerId)
            .Select(this.ToTemplate)
            .ToList());

    public Task<IReadOnlyCollection<TemplateError>> GetTemplateConfigurationsThatCannotBeAddedToWorksiteAsync(Guid templateId, Guid worksiteId, int dataContainerId) =>
        this.store.Run(() => (IReadOnlyCollection<TemplateError>)this.Errors(
            this.store.Find(templateId, WorksiteConstants.TemplateDataContainerId),
            this.store.Find(worksiteId, dataContainerId),
            dataContainerId));

    /// <summary>
    /// Adds the template configurations that can be added, over the worksite's period.
    /// </summary>
    public Task<AddTemplateConfigurationToWorksiteOutput> AddTemplateConfigurationToWorksiteAsync(Guid templateId, Guid worksiteId, int dataContainerId) =>
        this.store.Run(() =>
        {
            // The template is looked up in the template container and the worksite in the caller's
            // container, the same pair the check method above uses.
            var template = this.store.Find(templateId, WorksiteConstants.TemplateDataContainerId);
            var worksite = this.store.Find(worksiteId, dataContainerId);
            var errors = this.Errors(template, worksite, dataContainerId);
            // A configuration is skipped when an error names its Id, which relies on the mapped
            // error output keeping the configuration Id. For example, three template
            // configurations of which one has an asset outside the data container give two added
            // and one not added.
            var added = template.Configurations
                .Where(configuration => errors.All(error => error.Configuration.Id != configuration.Id))
                .Select(configuration =>
                {
                    var copy = this.mapper.Map<WorksiteConfiguration>(configuration);
                    // The copies take the worksite's start and end dates, and the template
                    // configuration's own dates are not used.
                    copy.StartDate = worksite.StartDate;
                    copy.EndDate = worksite.EndDate;
                    return copy;
                })
                .ToList();
            // The copies join the worksite before the conflict check so that they are counted in
            // it; whether the worksite was made inactive is not reported here.
            worksite.Configurations.AddRange(added);
            this.store.ForceInactiveOnConflict(worksite, added);

            return new AddTemplateConfigurationToWorksiteOutput
            {
                AddedConfigurations = this.mapper.Map<List<WorksiteConfigurationOutput>>(added),
                NotAddedConfigurations = errors
            };
        });

    public Task DeleteWorksiteTemplateAsync(Guid templateId) =>
        this.store.Run(() => this.store.Worksites.Remove(this.store.Find(templateId, WorksiteConstants.TemplateDataContainerId)));

    private WorksiteTemplate ToTemplate(Worksite template) => new()
    {
        Id = template.Id,
        Name = template.Name,
        CreatedBy = template.Histories[0].UserId,
        CreatedAt = template.Histories[0].Date,
        Configurations = this.mapper.Map<List<WorksiteConfigurationOutput>>(template.Configurations)
    };

    /// <summary>
    /// Gives each template configuration at most one reason, checked in order. First, its asset
    /// must exist in the reference data with the target data container. Second, the worksite must
    /// have no configuration with the same asset and constraint, whatever that configuration's
    /// dates. Configurations passing both are left out, so an empty list means every configuration
    /// can be added.
    /// </summary>
    private List<TemplateError> Errors(Worksite template, Worksite worksite, int dataContainerId) =>
        template.Configurations
            .Select(configuration => (Configuration: configuration, Reason:
                !this.store.ReferenceData.Assets.Any(asset => asset.Id == configuration.AssetId && asset.DataContainerId == dataContainerId)
                    ? "The asset is not selectable in this data container"
                    : worksite.Configurations.Any(c => c.AssetId == configuration.AssetId && c.ConstraintId == configuration.ConstraintId)
                        ? "The worksite already has this constraint on this asset"
                        : null))
            .Where(error => error.Reason != null)
            .Select(error => new TemplateError
            {
                Configuration = this.mapper.Map<WorksiteConfigurationOutput>(error.Configuration),
                Reason = error.Reason!
            })
            .ToList();
}
