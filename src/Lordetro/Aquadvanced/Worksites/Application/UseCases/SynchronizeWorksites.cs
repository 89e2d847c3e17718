/*
 * Brings the worksites that an external application sends into the default data container. Each
 * sent worksite first has its unknown custom fields taken out and reported, and is then validated;
 * on failure it is skipped with an error log. Otherwise it is matched by external id among that
 * application's worksites, added or updated, has its configurations in the period replaced by
 * those sent, and may be made inactive on conflict. Last, the application's worksites overlapping
 * the period that were not sent are deleted. Every outcome is recorded in one
 * SynchronizationResult.
 */
using Lordetro.Aquadvanced.Worksites.Application.Exceptions;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application.UseCases;

public interface ISynchronizeWorksite
{
    Task<SynchronizationResult> Synchronize(string applicationName, IReadOnlyCollection<WorksiteToSynchronized> worksites);
}

public interface ISynchronizeWorksitesAndConfigurations
{
    Task<SynchronizationResult> Synchronize(string applicationName, DateTime startDate, DateTime endDate, IReadOnlyCollection<WorksiteToSynchronized> worksites);
}

/// <summary>
/// A worksite as an external application sends it; Id is its id in that application.
/// </summary>
public class WorksiteToSynchronized : CreateWorksiteInput
{
    public string Id { get; set; } = null!;
    /// <summary>
    /// Null means no configurations are sent, and the worksite's configurations in the period are
    /// still removed.
    /// </summary>
    public List<WorksiteConfigurationValue>? Configurations { get; set; }
}

public class WorksiteConfigurationValue : WorksiteConfigurationInput;

public enum CustomFieldCategory
{
    Worksite = 0,
    Configuration = 1
}

public abstract class BaseUnknownField
{
    public string? WorksiteId { get; set; }
}

public class WorksiteUnknownField : BaseUnknownField
{
    public IReadOnlyCollection<CustomFieldInput> UnknownFields { get; set; } = null!;
}

public class WorksiteConfigurationUnknownField : BaseUnknownField
{
    public IReadOnlyCollection<WorksiteConfigurationCustomField> UnknownFields { get; set; } = null!;
}

public class WorksiteConfigurationCustomField
{
    public WorksiteConfigurationValue WorksiteConfiguration { get; set; } = null!;
    public IReadOnlyCollection<CustomFieldInput> UnknownFields { get; set; } = null!;
}

public enum SynchronizationLogSeverity
{
    Info = 0,
    Warning = 1,
    Error = 2
}

public class SynchronizationLog
{
    public string? WorksiteId { get; set; }
    public SynchronizationLogSeverity Severity { get; set; }
    public string Message { get; set; } = null!;
}

/// <summary>
/// The external ids of the worksites added, updated, deleted and made inactive by a synchronization.
/// </summary>
public class SynchronizationResult
{
    public List<string> AddedWorksitesIds { get; } = [];
    public List<string> UpdatedWorksitesIds { get; } = [];
    public List<string> DeletedWorksitesIds { get; } = [];
    /// <summary>
    /// Holds both WorksiteUnknownField and WorksiteConfigurationUnknownField entries, with at most
    /// one of each per sent entry.
    /// </summary>
    public List<BaseUnknownField> UnknownFields { get; } = [];
    public List<SynchronizationLog> Logs { get; } = [];
    /// <summary>
    /// External ids of worksites for which ForceInactiveOnConflict returned true.
    /// </summary>
    public List<string> InactiveWorksites { get; } = [];
}

internal class SynchronizeWorksites : ISynchronizeWorksite, ISynchronizeWorksitesAndConfigurations
{
    private readonly WorksiteMemoryStore store;

    public SynchronizeWorksites(WorksiteMemoryStore store)
    {
        this.store = store;
    }

    /// <summary>
    /// Without a period, the range from DateTime.MinValue to DateTime.MaxValue is used.
    /// </summary>
    public Task<SynchronizationResult> Synchronize(string applicationName, IReadOnlyCollection<WorksiteToSynchronized> worksites) =>
        this.Synchronize(applicationName, DateTime.MinValue, DateTime.MaxValue, worksites);

    /// <summary>
    /// Adds or updates each worksite sent, known by the application's name and its external id,
    /// replaces its configurations within the period by those sent, and deletes the application's
    /// worksites of the period that were not sent.
    /// </summary>
    public Task<SynchronizationResult> Synchronize(string applicationName, DateTime startDate, DateTime endDate, IReadOnlyCollection<WorksiteToSynchronized> worksites) =>
        this.store.Run(() =>
        {
            WorksiteMemoryStore.CheckPeriod(startDate, endDate);
            var result = new SynchronizationResult();
            // Only worksites in the default data container from this application take part. This
            // list is separate from the store's, and worksites added below are put in both.
            var applicationWorksites = this.store.Worksites
                .Where(worksite => worksite.DataContainerId == WorksiteConstants.DefaultDataContainerId && worksite.ExternApplication == applicationName)
                .ToList();

            foreach (var sent in worksites)
            {
                // Runs before validation, so unknown fields are reported even for a worksite that
                // is then skipped, and Check sees only the known ones. It also changes the
                // caller's objects.
                this.LeaveOutUnknownFields(sent, result);
                try
                {
                    this.store.Check(sent);
                    sent.Configurations?.ForEach(this.store.Check);
                }
                catch (BusinessValidationException exception)
                {
                    // Only business-rule failures skip a worksite; any other exception propagates
                    // out of the synchronization.
                    Log(result, sent.Id, SynchronizationLogSeverity.Error, $"Worksite skipped: {string.Join(" ", exception.ExceptionData.Values)}");
                    continue;
                }

                // Because new worksites join applicationWorksites, a second entry with the same
                // external id finds the first and is counted as updated.
                var worksite = applicationWorksites.FirstOrDefault(known => known.ExternId == sent.Id);
                if (worksite == null)
                {
                    worksite = new Worksite
                    {
                        Id = Guid.NewGuid(),
                        DataContainerId = WorksiteConstants.DefaultDataContainerId,
                        ExternApplication = applicationName,
                        ExternId = sent.Id
                    };
                    this.store.Worksites.Add(worksite);
                    applicationWorksites.Add(worksite);
                    result.AddedWorksitesIds.Add(sent.Id);
                    Log(result, sent.Id, SynchronizationLogSeverity.Info, "Worksite added");
                }
                else
                {
                    result.UpdatedWorksitesIds.Add(sent.Id);
                    Log(result, sent.Id, SynchronizationLogSeverity.Info, "Worksite updated");
                }

                this.store.Apply(worksite, sent, Guid.Empty);
                // Configurations overlapping the synchronized period are removed, whatever the
                // worksite's own dates, and the sent ones take their place, while those outside
                // the period stay.
                worksite.Configurations.RemoveAll(configuration =>
                    WorksiteMemoryStore.Overlaps(configuration.StartDate, configuration.EndDate, startDate, endDate));
                var configurations = (sent.Configurations ?? []).Select(value =>
                {
                    var configuration = new WorksiteConfiguration { Id = Guid.NewGuid() };
                    this.store.Apply(configuration, value);
                    return configuration;
                }).ToList();
                worksite.Configurations.AddRange(configurations);
                // Only the configurations just sent are passed to the conflict check.
                if (this.store.ForceInactiveOnConflict(worksite, configurations))
                {
                    result.InactiveWorksites.Add(sent.Id);
                }
            }

            // A worksite skipped by validation is still among those sent, so it is kept as it was
            // rather than deleted. Here the overlap is tested on the worksite's own dates.
            // Removing from store.Worksites is possible because the loop walks
            // applicationWorksites, a separate list.
            foreach (var worksite in applicationWorksites.Where(known =>
                         WorksiteMemoryStore.Overlaps(known.StartDate, known.EndDate, startDate, endDate)
                         && worksites.All(sent => sent.Id != known.ExternId)))
            {
                this.store.Worksites.Remove(worksite);
                result.DeletedWorksitesIds.Add(worksite.ExternId!);
                Log(result, worksite.ExternId, SynchronizationLogSeverity.Info, "Worksite deleted");
            }

            return result;
        });

    /// <summary>
    /// Takes the custom fields whose id is no setting out of the worksite and its configurations,
    /// and reports them.
    /// </summary>
    private void LeaveOutUnknownFields(WorksiteToSynchronized sent, SynchronizationResult result)
    {
        (sent.CustomFields, var unknownFields) = WorksiteMemoryStore.Split(sent.CustomFields, this.store.ReferenceData.WorksiteCustomFieldSettings);
        // The deconstruction above puts only the known fields back on the sent worksite, and
        // unknown ones are reported only if there are any.
        if (unknownFields.Count > 0)
        {
            result.UnknownFields.Add(new WorksiteUnknownField { WorksiteId = sent.Id, UnknownFields = unknownFields });
        }

        // Configuration fields are gathered per configuration, then reported under one entry for
        // the worksite. For example, two configurations of which one has an unknown field give one
        // entry holding that configuration and its field.
        var configurationFields = new List<WorksiteConfigurationCustomField>();
        foreach (var value in sent.Configurations ?? [])
        {
            (value.CustomFields, var unknownConfigurationFields) = WorksiteMemoryStore.Split(value.CustomFields, this.store.ReferenceData.ConfigurationCustomFieldSettings);
            if (unknownConfigurationFields.Count > 0)
            {
                configurationFields.Add(new WorksiteConfigurationCustomField { WorksiteConfiguration = value, UnknownFields = unknownConfigurationFields });
            }
        }

        if (configurationFields.Count > 0)
        {
            result.UnknownFields.Add(new WorksiteConfigurationUnknownField { WorksiteId = sent.Id, UnknownFields = configurationFields });
        }
    }

    private static void Log(SynchronizationResult result, string? worksiteId, SynchronizationLogSeverity severity, string message) =>
        result.Logs.Add(new SynchronizationLog { WorksiteId = worksiteId, Severity = severity, Message = message });
}
