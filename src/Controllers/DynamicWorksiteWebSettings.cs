/*
 * Settings holder with a read-only flag and optional minimum and maximum dates; it has no logic.
 */
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class DynamicWorksiteWebSettings
{
    public bool IsReaOnly { get; set; }
    public DateTime? MinDate { get; set; }
    public DateTime? MaxDate { get; set; }
}
