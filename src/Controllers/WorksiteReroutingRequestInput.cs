/*
 * Request and reply shapes for a worksite rerouting, together with the mapping from request to
 * use-case input. That mapping copies every field by name without checks.
 */
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class WorksiteReroutingRequestInput
{
    public DateTime StartDate { get; set; }
    public DateTime EndDate { get; set; }
    /// <summary>
    /// If a request body omits one of these strings, it stays null through the initialiser and the
    /// mapping. An omitted ModeId or Value is 0.
    /// </summary>
    public string ReroutedSubModel { get; set; } = null!;
    public string ReroutedNode { get; set; } = null!;
    public string DestinationSubModel { get; set; } = null!;
    public string DestinationNode { get; set; } = null!;
    public int ModeId { get; set; }
    public decimal Value { get; set; }
}

public static class WorksiteReroutingRequestInputMapping
{
    public static WorksiteReroutingInput ToUseCaseInput(
        this WorksiteReroutingRequestInput requestInput)
    {
        return new WorksiteReroutingInput
        {
            StartDate = requestInput.StartDate,
            EndDate = requestInput.EndDate,
            ReroutedSubModel = requestInput.ReroutedSubModel,
            ReroutedNode = requestInput.ReroutedNode,
            DestinationSubModel = requestInput.DestinationSubModel,
            DestinationNode = requestInput.DestinationNode,
            ModeId = requestInput.ModeId,
            Value = requestInput.Value
        };
    }
}

/// <summary>
/// Reply shape: the same fields as the request plus a Guid Id.
/// </summary>
public class WorksiteReroutingRequestOutput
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
