/*
 * Serves the worksite use cases over the in-memory worksites of WorksiteMemoryStore: create, read,
 * update, delete, clone, listing by period, history and export. Each runs inside the store's Run,
 * under its lock, and reads or changes the stored Worksite objects in place, while callers get
 * AutoMapper copies. Lookups by id go through the store's Find, which also matches the data
 * container, so a worksite of another container is reported as not found. Create and update
 * validate and copy their input through the store's Apply, which also appends a history entry. The
 * listings share Overlapping, which filters one container by a period.
 */
using AutoMapper;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.UseCases;

internal class WorksiteUseCases : ICreateWorksite, IGetWorksite, IUpdateWorksite, IDeleteWorksite, ICloneWorksite,
    IGetWorksites, IGetWorksiteHistories, IGetWorksitesForExport, IGetWorksitesExtended
{
    private readonly WorksiteMemoryStore store;
    private readonly IMapper mapper;

    public WorksiteUseCases(WorksiteMemoryStore store, IMapper mapper)
    {
        this.store = store;
        this.mapper = mapper;
    }

    /// <summary>
    /// Apply validates before it copies and throws on a bad input, so an invalid worksite never
    /// reaches the list. It also records the new worksite's first history entry.
    /// </summary>
    Task<WorksiteOutput> ICreateWorksite.Execute(CreateWorksiteInput input, Guid userId, int dataContainerId) => this.store.Run(() =>
    {
        var worksite = new Worksite { Id = Guid.NewGuid(), DataContainerId = dataContainerId };
        this.store.Apply(worksite, input, userId);
        this.store.Worksites.Add(worksite);

        return this.mapper.Map<WorksiteOutput>(worksite);
    });

    Task<WorksiteOutput> IGetWorksite.Execute(Guid worksiteId, int dataContainerId) =>
        this.store.Run(() => this.mapper.Map<WorksiteOutput>(this.store.Find(worksiteId, dataContainerId)));

    /// <summary>
    /// UpdateWorksiteInput is passed where Apply takes a CreateWorksiteInput, so it gets the same
    /// checks and copy, and each update adds a history entry. IsActive is set only after Apply
    /// succeeds, so a failed validation changes nothing.
    /// </summary>
    Task IUpdateWorksite.Execute(Guid worksiteId, UpdateWorksiteInput input, Guid userId, int dataContainerId) => this.store.Run(() =>
    {
        var worksite = this.store.Find(worksiteId, dataContainerId);
        this.store.Apply(worksite, input, userId);
        worksite.IsActive = input.IsActive;
    });

    Task IDeleteWorksite.Execute(Guid worksiteId, int dataContainerId) =>
        this.store.Run(() => this.store.Worksites.Remove(this.store.Find(worksiteId, dataContainerId)));

    /// <summary>
    /// The copy has new ids and its own history, and is linked to no external application. Its
    /// configurations are added ones, so the conflict rule applies to them.
    /// </summary>
    Task<WorksiteOutput> ICloneWorksite.Execute(Guid worksiteId, Guid userId, int dataContainerId) => this.store.Run(() =>
    {
        // The Worksite-to-Worksite map keeps the source's data container and IsActive. The source
        // stays in the list with the same assets and periods. So when the source is active,
        // outside the template container, and has a configuration with a valid period, Conflicts
        // pairs that configuration with its copy and the copy is made inactive. An inactive source
        // gives an inactive copy.
        var clone = this.mapper.Map<Worksite>(this.store.Find(worksiteId, dataContainerId));
        WorksiteMemoryStore.AddHistory(clone, userId);
        this.store.ForceInactiveOnConflict(clone, clone.Configurations);
        this.store.Worksites.Add(clone);

        return this.mapper.Map<WorksiteOutput>(clone);
    });

    Task<IEnumerable<GetWorksitesOutput>> IGetWorksites.Execute(DateTime startDate, DateTime endDate, int dataContainerId) =>
        this.store.Run(() => this.mapper.Map<IEnumerable<GetWorksitesOutput>>(this.Overlapping(startDate, endDate, dataContainerId)));

    Task<IEnumerable<GetWorksiteHistoriesOutput>> IGetWorksiteHistories.Execute(Guid worksiteId, int dataContainerId) =>
        this.store.Run(() => this.mapper.Map<IEnumerable<GetWorksiteHistoriesOutput>>(this.store.Find(worksiteId, dataContainerId).Histories));

    Task<GetWorksitesForExportOutput> IGetWorksitesForExport.Execute(DateTime startDate, DateTime endDate, int dataContainerId) =>
        this.store.Run(() => new GetWorksitesForExportOutput
        {
            Worksites = this.mapper.Map<List<WorksiteOutput>>(this.Overlapping(startDate, endDate, dataContainerId))
        });

    /// <summary>
    /// The active worksites whose status means one of the given system statuses, or any status
    /// when none is given.
    /// </summary>
    Task<IEnumerable<GetWorksitesExtendedOutput>> IGetWorksitesExtended.Execute(DateTime startDate, DateTime endDate, IEnumerable<SystemStatus> systemStatuses, int dataContainerId) =>
        this.store.Run(() =>
        {
            // With no system status given, every status id is kept. With [Finished], only the ids
            // of statuses whose SystemStatus is Finished are kept. The list is built once, before
            // any worksite is filtered.
            var statusIds = this.store.ReferenceData.Statuses
                .Where(status => !systemStatuses.Any() || systemStatuses.Contains(status.SystemStatus))
                .Select(status => status.Id)
                .ToList();

            return this.mapper.Map<IEnumerable<GetWorksitesExtendedOutput>>(this.Overlapping(startDate, endDate, dataContainerId)
                .Where(worksite => worksite.IsActive && statusIds.Contains(worksite.StatusId)));
        });

    /// <summary>
    /// CheckPeriod runs as soon as this is called, but the Where is lazy. The filter therefore runs
    /// when the caller maps the result, which every caller does inside Run, still under the lock.
    /// Bounds are inclusive, as in Overlaps.
    /// </summary>
    private IEnumerable<Worksite> Overlapping(DateTime startDate, DateTime endDate, int dataContainerId)
    {
        WorksiteMemoryStore.CheckPeriod(startDate, endDate);

        return this.store.Worksites.Where(worksite => worksite.DataContainerId == dataContainerId
            && WorksiteMemoryStore.Overlaps(worksite.StartDate, worksite.EndDate, startDate, endDate));
    }
}
