namespace Lordetro.Aquadvanced.Worksites.Domain;

public class Worksite
{
    public Guid Id { get; set; }
    public int DataContainerId { get; set; }
    public string Name { get; set; } = null!;
    public string? Code { get; set; }
    public int? OperatorId { get; set; }
    public int? ReasonId { get; set; }
    public string? CustomReason { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public string? Description { get; set; }
    public bool IsActive { get; set; } = true;

    /// <summary>
    /// The external application that synchronizes this worksite, and the worksite's id there.
    /// </summary>
    public string? ExternApplication { get; set; }
    public string? ExternId { get; set; }

    public List<CustomField> CustomFields { get; set; } = [];
    public List<WorksiteConfiguration> Configurations { get; set; } = [];
    public List<WorksiteRerouting> Reroutings { get; set; } = [];
    public List<WorksiteHistory> Histories { get; set; } = [];
}

/// <summary>
/// A custom field's value, with the type of its setting (such as "text" or "list").
/// </summary>
public class CustomField
{
    public string Id { get; set; } = null!;
    public string Type { get; set; } = null!;
    public string? Value { get; set; }
}

/// <summary>
/// A constraint put on one asset of the network over a period.
/// </summary>
public class WorksiteConfiguration
{
    public Guid Id { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public Guid AssetId { get; set; }
    public string? Label { get; set; }
    public decimal? Value { get; set; }
    public int? UnitId { get; set; }
    public int ConstraintId { get; set; }
    public List<CustomField> CustomFields { get; set; } = [];
}

public class WorksiteRerouting
{
    public Guid Id { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public string ReroutedSubModel { get; set; } = null!;
    public string ReroutedNode { get; set; } = null!;
    public string DestinationSubModel { get; set; } = null!;
    public string DestinationNode { get; set; } = null!;
    public int ModeId { get; set; }
    public decimal Value { get; set; }
}

/// <summary>
/// What a create, update or clone saved, by whom and when.
/// </summary>
public class WorksiteHistory
{
    public DateTime Date { get; set; }
    public Guid UserId { get; set; }
    public string Name { get; set; } = null!;
    public int StatusId { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
}
