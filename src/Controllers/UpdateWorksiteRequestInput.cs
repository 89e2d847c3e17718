/*
 * Request body for updating a worksite; mapped field by field to the use-case update input.
 */
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class UpdateWorksiteRequestInput
{
    public string Name { get; set; }
    public string Code { get; set; }
    public int? OperatorId { get; set; }
    public int? ReasonId { get; set; }
    public string CustomReason { get; set; }
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    public int StatusId { get; set; }
    public string Description { get; set; }
    /// <summary>
    /// May be null; the mapping then passes null on.
    /// </summary>
    public IEnumerable<CustomFieldRequestInput> CustomFields { get; set; }
    public bool IsActive { get; set; }
}
