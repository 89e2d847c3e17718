/*
 * Adds, reads, updates and deletes the reroutings in a worksite's Reroutings list, where the
 * worksite is found by id within one data container. Each operation runs inside the shared store's
 * Run, which holds its lock and returns an already completed task, and changes the stored objects
 * in place. AutoMapper converts between inputs, stored reroutings and outputs. An unknown id ends
 * in NotFoundException, and a start date after the end date ends in BusinessValidationException.
 */
using AutoMapper;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.UseCases;

public interface IAddWorksiteRerouting
{
    Task<AddWorksiteReroutingOutput> Execute(Guid worksiteId, WorksiteReroutingInput input, int dataContainerId);
}

public interface IGetWorksiteRerouting
{
    Task<GetWorksiteReroutingOutput> Execute(Guid worksiteId, Guid reroutingId, int dataContainerId);
}

public interface IUpdateWorksiteRerouting
{
    Task Execute(Guid worksiteId, Guid reroutingId, WorksiteReroutingInput input, int dataContainerId);
}

public interface IDeleteWorksiteReroutings
{
    Task Execute(Guid worksiteId, IEnumerable<Guid> reroutingIds, int dataContainerId);
}

public class WorksiteReroutingInput
{
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string ReroutedSubModel { get; set; } = null!;
    public string ReroutedNode { get; set; } = null!;
    public string DestinationSubModel { get; set; } = null!;
    public string DestinationNode { get; set; } = null!;
    public int ModeId { get; set; }
    public decimal Value { get; set; }
}

public class WorksiteReroutingOutput : WorksiteReroutingInput
{
    public Guid Id { get; set; }
}

public class GetWorksiteReroutingOutput : WorksiteReroutingOutput;

public class AddWorksiteReroutingOutput : WorksiteReroutingInput
{
    public Guid? Id { get; set; }
}

internal class WorksiteReroutingUseCases : IAddWorksiteRerouting, IGetWorksiteRerouting, IUpdateWorksiteRerouting, IDeleteWorksiteReroutings
{
    private readonly WorksiteMemoryStore store;
    private readonly IMapper mapper;

    public WorksiteReroutingUseCases(WorksiteMemoryStore store, IMapper mapper)
    {
        this.store = store;
        this.mapper = mapper;
    }

    /// <summary>
    /// The worksite is looked up before the period is checked, so an unknown worksite is reported
    /// even when the dates are also wrong. The input has no Id, so the mapped rerouting's Id stays
    /// empty until the next line gives it a new Guid, which the output then carries back.
    /// </summary>
    Task<AddWorksiteReroutingOutput> IAddWorksiteRerouting.Execute(Guid worksiteId, WorksiteReroutingInput input, int dataContainerId) =>
        this.store.Run(() =>
        {
            var worksite = this.store.Find(worksiteId, dataContainerId);
            WorksiteMemoryStore.CheckPeriod(input.StartDate, input.EndDate);
            var rerouting = this.mapper.Map<WorksiteRerouting>(input);
            rerouting.Id = Guid.NewGuid();
            worksite.Reroutings.Add(rerouting);

            return this.mapper.Map<AddWorksiteReroutingOutput>(rerouting);
        });

    Task<GetWorksiteReroutingOutput> IGetWorksiteRerouting.Execute(Guid worksiteId, Guid reroutingId, int dataContainerId) =>
        this.store.Run(() => this.mapper.Map<GetWorksiteReroutingOutput>(this.Find(worksiteId, reroutingId, dataContainerId)));

    /// <summary>
    /// Map(input, rerouting) overwrites the stored rerouting in place and keeps its Id, since the
    /// input has none. A failing period check throws before the copy, so the rerouting is left
    /// unchanged.
    /// </summary>
    Task IUpdateWorksiteRerouting.Execute(Guid worksiteId, Guid reroutingId, WorksiteReroutingInput input, int dataContainerId) =>
        this.store.Run(() =>
        {
            var rerouting = this.Find(worksiteId, reroutingId, dataContainerId);
            WorksiteMemoryStore.CheckPeriod(input.StartDate, input.EndDate);
            this.mapper.Map(input, rerouting);
        });

    /// <summary>
    /// Remove looks up every id before removing any, so one unknown id throws and leaves the list
    /// as it was. An empty id list removes nothing.
    /// </summary>
    Task IDeleteWorksiteReroutings.Execute(Guid worksiteId, IEnumerable<Guid> reroutingIds, int dataContainerId) =>
        this.store.Run(() => WorksiteMemoryStore.Remove(this.store.Find(worksiteId, dataContainerId).Reroutings, r => r.Id, reroutingIds));

    private WorksiteRerouting Find(Guid worksiteId, Guid reroutingId, int dataContainerId) =>
        WorksiteMemoryStore.Find(this.store.Find(worksiteId, dataContainerId).Reroutings, r => r.Id, reroutingId);
}
