namespace Lordetro.Aquadvanced.Worksites.Domain;

/// <summary>
/// What a worksite status means to the system, whatever its label.
/// </summary>
public enum SystemStatus
{
    Planned = 0,
    InProgress = 1,
    Finished = 2,
    Cancelled = 3
}
