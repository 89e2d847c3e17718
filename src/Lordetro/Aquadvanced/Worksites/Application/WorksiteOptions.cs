namespace Lordetro.Aquadvanced.Worksites.Application;

/// <summary>
/// The module's settings, bound from the "WorksiteOptions" configuration section.
/// </summary>
public class WorksiteOptions
{
    public bool IsWorksiteDisplayMode { get; set; }

    public bool ReroutingIsActive { get; set; }
}
