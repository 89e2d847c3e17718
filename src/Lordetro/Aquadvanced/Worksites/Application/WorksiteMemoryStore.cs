/*
 * Holds, for the whole process, the reference data read from an embedded JSON resource and the
 * list of worksites. It gives the use cases a lock around each operation, lookups that throw
 * NotFoundException, and validations that throw BusinessValidationException. The helpers take no
 * lock of their own; the use cases call them from within the work they pass to Run. Each
 * validation builds (IsValid, Field, Message) tuples, and ThrowIfAny reports every failing one at
 * once, keyed by field. Apply checks an input before copying it, so a rejected input leaves the
 * target unchanged. Conflicts and ForceInactiveOnConflict make a worksite inactive, rather than
 * refuse it, when it constrains the same asset as another active worksite of its container over an
 * overlapping period.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using Lordetro.Aquadvanced.Worksites.Application.Exceptions;
using Lordetro.Aquadvanced.Worksites.Application.UseCases;
using Lordetro.Aquadvanced.Worksites.Domain;

namespace Lordetro.Aquadvanced.Worksites.Application;

/// <summary>
/// The one store of the process: the reference data shipped with the module, and the worksites,
/// held in memory. Also holds the checks and rules that several use cases share.
/// </summary>
internal class WorksiteMemoryStore
{
    /// <summary>
    /// Reads the embedded resource named exactly "ReferenceData.json". If the resource is absent,
    /// GetManifestResourceStream returns null, Deserialize throws and the store cannot be built.
    /// Web defaults match property names without regard to case, and the string enum converter lets
    /// values such as SystemStatus be written by name.
    /// </summary>
    public WorksiteMemoryStore()
    {
        using var stream = typeof(WorksiteMemoryStore).Assembly.GetManifestResourceStream("ReferenceData.json")!;
        this.ReferenceData = JsonSerializer.Deserialize<ReferenceData>(
            stream,
            new JsonSerializerOptions(JsonSerializerDefaults.Web) { Converters = { new JsonStringEnumConverter() } })!;
    }

    public ReferenceData ReferenceData { get; }

    public List<Worksite> Worksites { get; } = [];

    /// <summary>
    /// Runs one use case at a time, so that no request sees the worksites while another changes them.
    /// </summary>
    public Task<T> Run<T>(Func<T> work)
    {
        // Task.FromResult wraps a result that is already computed, so the work runs synchronously
        // on the caller's thread while the lock on the Worksites list is held. An exception from
        // the work releases the lock and escapes Run itself instead of coming back as a faulted
        // task.
        lock (this.Worksites)
        {
            return Task.FromResult(work());
        }
    }

    public Task Run(Action work) => this.Run(() =>
    {
        work();
        return true;
    });

    public Worksite Find(Guid worksiteId, int dataContainerId) =>
        this.Worksites.FirstOrDefault(worksite => worksite.Id == worksiteId && worksite.DataContainerId == dataContainerId)
        ?? throw new NotFoundException($"Worksite {worksiteId} not found");

    /// <summary>
    /// The first item with the id wins, and the exception message names the item type, for example
    /// "WorksiteRerouting {id} not found".
    /// </summary>
    public static T Find<T>(IEnumerable<T> items, Func<T, Guid> id, Guid wantedId)
        where T : class =>
        items.FirstOrDefault(item => id(item) == wantedId)
        ?? throw new NotFoundException($"{typeof(T).Name} {wantedId} not found");

    /// <summary>
    /// Removes the items with those ids, or none of them when one id is unknown.
    /// </summary>
    public static void Remove<T>(List<T> items, Func<T, Guid> id, IEnumerable<Guid> ids)
        where T : class
    {
        // ToList forces every lookup before RemoveAll runs, so an unknown id throws before
        // anything is removed. An id given twice finds the same object twice, and that object is
        // removed once.
        var removed = ids.Select(wantedId => Find(items, id, wantedId)).ToList();
        items.RemoveAll(removed.Contains);
    }

    /// <summary>
    /// Both bounds are inclusive. Periods 1–10 and 10–20 overlap because they share day 10, while
    /// 1–9 and 10–20 do not.
    /// </summary>
    public static bool Overlaps(DateTime startDate, DateTime endDate, DateTime otherStartDate, DateTime otherEndDate) =>
        startDate <= otherEndDate && otherStartDate <= endDate;

    public static void CheckPeriod(DateTime startDate, DateTime endDate) => ThrowIfAny(PeriodCheck(startDate, endDate));

    /// <summary>
    /// Every check is evaluated, so one reply lists all failing fields together. A null OperatorId
    /// or ReasonId passes, a blank name fails, and any custom field id missing from the worksite
    /// settings fails.
    /// </summary>
    public void Check(CreateWorksiteInput input) => ThrowIfAny(
        (!string.IsNullOrWhiteSpace(input.Name), nameof(input.Name), "A name is required"),
        PeriodCheck(input.StartDate, input.EndDate),
        (this.ReferenceData.Statuses.Any(status => status.Id == input.StatusId), nameof(input.StatusId), "Unknown status"),
        (input.OperatorId == null || this.ReferenceData.Operators.Any(o => o.Id == input.OperatorId), nameof(input.OperatorId), "Unknown operator"),
        (input.ReasonId == null || this.ReferenceData.Reasons.Any(reason => reason.Id == input.ReasonId), nameof(input.ReasonId), "Unknown reason"),
        CustomFieldsCheck(input.CustomFields, this.ReferenceData.WorksiteCustomFieldSettings));

    public void Check(WorksiteConfigurationInput input) => ThrowIfAny(
        PeriodCheck(input.StartDate, input.EndDate),
        (this.ReferenceData.Assets.Any(asset => asset.Id == input.AssetId), nameof(input.AssetId), "Unknown asset"),
        (this.ReferenceData.Constraints.Any(c => c.Id == input.ConstraintId), nameof(input.ConstraintId), "Unknown constraint"),
        (input.UnitId == null || this.ReferenceData.Units.Any(unit => unit.Id == input.UnitId), nameof(input.UnitId), "Unknown unit"),
        CustomFieldsCheck(input.CustomFields, this.ReferenceData.ConfigurationCustomFieldSettings));

    /// <summary>
    /// Check throws before any member is written. The history entry is added last, so it records
    /// the new name, status and period. IsActive is not touched here.
    /// </summary>
    public void Apply(Worksite worksite, CreateWorksiteInput input, Guid userId)
    {
        this.Check(input);
        worksite.Name = input.Name;
        worksite.Code = input.Code;
        worksite.OperatorId = input.OperatorId;
        worksite.ReasonId = input.ReasonId;
        worksite.CustomReason = input.CustomReason;
        worksite.StartDate = input.StartDate;
        worksite.EndDate = input.EndDate;
        worksite.StatusId = input.StatusId;
        worksite.Description = input.Description;
        worksite.CustomFields = ToCustomFields(input.CustomFields, this.ReferenceData.WorksiteCustomFieldSettings);
        AddHistory(worksite, userId);
    }

    public void Apply(WorksiteConfiguration configuration, WorksiteConfigurationInput input)
    {
        this.Check(input);
        configuration.StartDate = input.StartDate;
        configuration.EndDate = input.EndDate;
        configuration.AssetId = input.AssetId;
        configuration.Label = input.Label;
        configuration.Value = input.Value;
        configuration.UnitId = input.UnitId;
        configuration.ConstraintId = input.ConstraintId;
        configuration.CustomFields = ToCustomFields(input.CustomFields, this.ReferenceData.ConfigurationCustomFieldSettings);
    }

    /// <summary>
    /// Stores a snapshot with the UTC time, so later changes to the worksite do not alter earlier
    /// entries.
    /// </summary>
    public static void AddHistory(Worksite worksite, Guid userId) => worksite.Histories.Add(new WorksiteHistory
    {
        Date = DateTime.UtcNow,
        UserId = userId,
        Name = worksite.Name,
        StatusId = worksite.StatusId,
        StartDate = worksite.StartDate,
        EndDate = worksite.EndDate
    });

    /// <summary>
    /// The configurations of other active worksites of the same container that are on the same
    /// asset as one of the given configurations, over an overlapping period.
    /// </summary>
    public IEnumerable<(WorksiteConfiguration Configuration, Worksite OtherWorksite, WorksiteConfiguration OtherConfiguration)> Conflicts(
        Worksite worksite,
        IEnumerable<WorksiteConfiguration> configurations) =>
        from configuration in configurations
        from otherWorksite in this.Worksites
        where otherWorksite != worksite && otherWorksite.IsActive && otherWorksite.DataContainerId == worksite.DataContainerId
        from otherConfiguration in otherWorksite.Configurations
        where otherConfiguration.AssetId == configuration.AssetId
              && Overlaps(configuration.StartDate, configuration.EndDate, otherConfiguration.StartDate, otherConfiguration.EndDate)
        select (configuration, otherWorksite, otherConfiguration);

    /// <summary>
    /// Makes an active worksite inactive when one of the given configurations, added or changed,
    /// conflicts; templates are never checked. Tells whether it did.
    /// </summary>
    public bool ForceInactiveOnConflict(Worksite worksite, IEnumerable<WorksiteConfiguration> configurations)
    {
        // The cheap tests come first. Any stops at the first conflict found, so the join in
        // Conflicts is only walked as far as needed. Worksites of the template container are never
        // made inactive.
        if (!worksite.IsActive
            || worksite.DataContainerId == WorksiteConstants.TemplateDataContainerId
            || !this.Conflicts(worksite, configurations).Any())
        {
            return false;
        }

        worksite.IsActive = false;
        return true;
    }

    /// <summary>
    /// Parts the custom fields into those whose id is a setting and the others.
    /// </summary>
    public static (List<CustomFieldInput> Known, List<CustomFieldInput> Unknown) Split(
        IEnumerable<CustomFieldInput>? customFields,
        IEnumerable<CustomFieldSetting> settings)
    {
        // ToLookup groups the fields by whether their id is a setting; a key with no fields yields
        // an empty list. A null list counts as empty, and duplicate ids are kept in their group.
        var isKnown = (customFields ?? []).ToLookup(field => settings.Any(setting => setting.Id == field.Id));
        return (isKnown[true].ToList(), isKnown[false].ToList());
    }

    /// <summary>
    /// First throws when an id has no setting. Apply runs Check first, and Check rejects such ids,
    /// so here First always finds one.
    /// </summary>
    private static List<CustomField> ToCustomFields(IEnumerable<CustomFieldInput>? customFields, List<CustomFieldSetting> settings) =>
        (customFields ?? [])
        .Select(field => new CustomField { Id = field.Id, Value = field.Value, Type = settings.First(s => s.Id == field.Id).Type })
        .ToList();

    private static (bool IsValid, string Field, string Message) PeriodCheck(DateTime startDate, DateTime endDate) =>
        (startDate <= endDate, "EndDate", "The end date is before the start date");

    private static (bool IsValid, string Field, string Message) CustomFieldsCheck(
        IEnumerable<CustomFieldInput>? customFields,
        IEnumerable<CustomFieldSetting> settings)
    {
        var unknownFields = Split(customFields, settings).Unknown;
        // The message is built even when every field is known; it is only used when the check
        // fails.
        return (unknownFields.Count == 0, "CustomFields", $"Unknown custom fields: {string.Join(", ", unknownFields.Select(field => field.Id))}");
    }

    private static void ThrowIfAny(params (bool IsValid, string Field, string Message)[] checks)
    {
        // ToDictionary needs distinct field names, and the checks within each call use distinct
        // ones.
        var errors = checks.Where(check => !check.IsValid).ToDictionary(check => check.Field, check => check.Message);
        if (errors.Count > 0)
        {
            throw new BusinessValidationException(errors);
        }
    }
}
