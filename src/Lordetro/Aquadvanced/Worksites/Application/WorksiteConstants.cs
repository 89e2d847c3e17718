namespace Lordetro.Aquadvanced.Worksites.Application;

/// <summary>
/// Contains all constants from the Worksite business context;
/// </summary>
internal static class WorksiteConstants
{
    /// <summary>
    /// Id used to identify the template dataContainer.
    /// </summary>
    public const int TemplateDataContainerId = -1;
    
    /// <summary>
    /// Id used to identify the default dataContainer.
    /// </summary>
    public const int DefaultDataContainerId = 1;
}
