/*
 * Carries out the operations on one worksite's configurations, each inside store.Run. Adding and
 * updating pick the template data container when isTemplate is set and apply the input to the
 * configuration. They then hand that single configuration to the store's conflict check, whose
 * answer is sent back as ForceWorksiteToInactive. Reading, deleting and listing conflicts look
 * only in the data container given, and conflicts are listed from the store's Conflicts over all
 * of the worksite's configurations.
 */
using AutoMapper;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.UseCases;

public interface IAddWorksiteConfiguration
{
    /// <summary>
    /// With isTemplate, the worksite id is a template's, looked for in the template container.
    /// </summary>
    Task<AddWorksiteConfigurationOutput> Execute(Guid worksiteId, WorksiteConfigurationInput input, int dataContainerId, bool isTemplate);
}

public interface IGetWorksiteConfiguration
{
    Task<GetWorksiteConfigurationOutput> Execute(Guid worksiteId, Guid configurationId, int dataContainerId);
}

public interface IUpdateWorksiteConfiguration
{
    /// <summary>
    /// isTemplate works as for adding, so the worksite is looked for in the template container.
    /// </summary>
    Task<UpdateWorksiteConfigurationOutput> Execute(Guid worksiteId, Guid configurationId, WorksiteConfigurationInput input, int dataContainerId, bool isTemplate);
}

public interface IDeleteWorksiteConfiguration
{
    Task Execute(Guid worksiteId, Guid configurationId, int dataContainerId);
}

public interface IDeleteWorksiteConfigurations
{
    Task Execute(Guid worksiteId, IEnumerable<Guid> configurationIds, int dataContainerId);
}

public interface IGetWorksiteConflicts
{
    Task<WorksiteConflictsOutput> Execute(Guid worksiteId, int dataContainerId);
}

/// <summary>
/// Input shared by adding, updating and synchronizing, and WorksiteConfigurationValue derives from
/// it.
/// </summary>
public class WorksiteConfigurationInput
{
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid AssetId { get; set; }
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    /// <summary>
    /// May be null, and synchronization replaces it with the known fields only.
    /// </summary>
    public IEnumerable<CustomFieldInput>? CustomFields { get; set; }
}

public class WorksiteConfigurationOutput
{
    public Guid Id { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid AssetId { get; set; }
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    public List<CustomFieldOutput> CustomFields { get; set; } = [];
}

public class AddWorksiteConfigurationOutput : WorksiteConfigurationOutput
{
    /// <summary>
    /// The configuration conflicts with one of another active worksite, so its worksite was made
    /// inactive.
    /// </summary>
    public bool ForceWorksiteToInactive { get; set; }
}

/// <summary>
/// Derives from the add output so that ToOutput can build both through its type constraint.
/// </summary>
public class UpdateWorksiteConfigurationOutput : AddWorksiteConfigurationOutput;

public class GetWorksiteConfigurationOutput
{
    public Guid Id { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>
    /// The full asset from the reference data, where the other outputs carry only AssetId.
    /// </summary>
    public AssetOutput Asset { get; set; } = null!;
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    public List<CustomFieldOutput> CustomFields { get; set; } = [];
}

public class WorksiteConflictsOutput
{
    public Guid WorksiteId { get; set; }
    public List<WorksiteConflictOutput> Conflicts { get; set; } = [];
}

/// <summary>
/// A configuration of the worksite and the configuration of another worksite that it conflicts with.
/// </summary>
public class WorksiteConflictOutput
{
    public Guid ConfigurationId { get; set; }
    public Guid AssetId { get; set; }
    public Guid ConflictingWorksiteId { get; set; }
    public string ConflictingWorksiteName { get; set; } = null!;
    public Guid ConflictingConfigurationId { get; set; }
}

internal class WorksiteConfigurationUseCases : IAddWorksiteConfiguration, IGetWorksiteConfiguration, IUpdateWorksiteConfiguration,
    IDeleteWorksiteConfiguration, IDeleteWorksiteConfigurations, IGetWorksiteConflicts
{
    private readonly WorksiteMemoryStore store;
    private readonly IMapper mapper;

    public WorksiteConfigurationUseCases(WorksiteMemoryStore store, IMapper mapper)
    {
        this.store = store;
        this.mapper = mapper;
    }

    Task<AddWorksiteConfigurationOutput> IAddWorksiteConfiguration.Execute(Guid worksiteId, WorksiteConfigurationInput input, int dataContainerId, bool isTemplate) =>
        this.store.Run(() =>
        {
            // The configuration gets a new Guid and is added to the worksite before the conflict
            // check in ToOutput, so the check sees it as part of the worksite.
            var worksite = this.Find(worksiteId, dataContainerId, isTemplate);
            var configuration = new WorksiteConfiguration { Id = Guid.NewGuid() };
            this.store.Apply(configuration, input);
            worksite.Configurations.Add(configuration);

            return this.ToOutput<AddWorksiteConfigurationOutput>(worksite, configuration);
        });

    Task<GetWorksiteConfigurationOutput> IGetWorksiteConfiguration.Execute(Guid worksiteId, Guid configurationId, int dataContainerId) =>
        this.store.Run(() =>
        {
            // No isTemplate flag here, so the worksite is looked for only in the data container
            // given.
            var configuration = WorksiteMemoryStore.Find(this.store.Find(worksiteId, dataContainerId).Configurations, c => c.Id, configurationId);
            var output = this.mapper.Map<GetWorksiteConfigurationOutput>(configuration);
            // First throws InvalidOperationException when the configuration's asset is missing
            // from the reference data.
            output.Asset = this.mapper.Map<AssetOutput>(this.store.ReferenceData.Assets.First(asset => asset.Id == configuration.AssetId));

            return output;
        });

    Task<UpdateWorksiteConfigurationOutput> IUpdateWorksiteConfiguration.Execute(Guid worksiteId, Guid configurationId, WorksiteConfigurationInput input, int dataContainerId, bool isTemplate) =>
        this.store.Run(() =>
        {
            var worksite = this.Find(worksiteId, dataContainerId, isTemplate);
            var configuration = WorksiteMemoryStore.Find(worksite.Configurations, c => c.Id, configurationId);
            // The input is applied to the stored configuration itself, so the change is made in
            // place before the conflict check.
            this.store.Apply(configuration, input);

            return this.ToOutput<UpdateWorksiteConfigurationOutput>(worksite, configuration);
        });

    Task IDeleteWorksiteConfiguration.Execute(Guid worksiteId, Guid configurationId, int dataContainerId) =>
        ((IDeleteWorksiteConfigurations)this).Execute(worksiteId, [configurationId], dataContainerId);

    Task IDeleteWorksiteConfigurations.Execute(Guid worksiteId, IEnumerable<Guid> configurationIds, int dataContainerId) =>
        this.store.Run(() => WorksiteMemoryStore.Remove(this.store.Find(worksiteId, dataContainerId).Configurations, c => c.Id, configurationIds));

    /// <summary>
    /// Lists the conflicts with other active worksites whether or not this worksite is still active,
    /// so that one made inactive by a conflict can tell why.
    /// </summary>
    Task<WorksiteConflictsOutput> IGetWorksiteConflicts.Execute(Guid worksiteId, int dataContainerId) => this.store.Run(() =>
    {
        // Each conflict the store reports becomes one output entry with the ids of both
        // configurations and the other worksite's id and name.
        var worksite = this.store.Find(worksiteId, dataContainerId);

        return new WorksiteConflictsOutput
        {
            WorksiteId = worksite.Id,
            Conflicts = this.store.Conflicts(worksite, worksite.Configurations).Select(conflict => new WorksiteConflictOutput
            {
                ConfigurationId = conflict.Configuration.Id,
                AssetId = conflict.Configuration.AssetId,
                ConflictingWorksiteId = conflict.OtherWorksite.Id,
                ConflictingWorksiteName = conflict.OtherWorksite.Name,
                ConflictingConfigurationId = conflict.OtherConfiguration.Id
            }).ToList()
        };
    });

    /// <summary>
    /// With isTemplate the data container given is ignored and the template container is used.
    /// </summary>
    private Worksite Find(Guid worksiteId, int dataContainerId, bool isTemplate) =>
        this.store.Find(worksiteId, isTemplate ? WorksiteConstants.TemplateDataContainerId : dataContainerId);

    private T ToOutput<T>(Worksite worksite, WorksiteConfiguration configuration)
        where T : AddWorksiteConfigurationOutput
    {
        var output = this.mapper.Map<T>(configuration);
        // Only this configuration is passed to the check, and the flag is the check's result.
        output.ForceWorksiteToInactive = this.store.ForceInactiveOnConflict(worksite, [configuration]);

        return output;
    }
}
