// ReSharper disable once CheckNamespace
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

/// <summary>
/// Severity of a synchronization log.
/// </summary>
public enum SynchronizationLogSeverityDto
{
    /// <summary>
    /// Information log.
    /// </summary>
    Info = 0,
    
    /// <summary>
    /// Warning log.
    /// </summary>
    Warning = 1,
    
    /// <summary>
    /// Error log.
    /// </summary>
    Error = 2
}
