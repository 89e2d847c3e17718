/*
 * Settings holder with display-mode and rerouting flags and a list of permission names; it has no
 * logic.
 */
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class StaticWorksiteWebSettings
{
    public bool IsWorksiteDisplayMode { get; set; }

    public bool IsReroutingActive { get; set; }

    public IReadOnlyCollection<string> Permissions { get; set; } = null!;
}
