/*
 * Builds the same rerouting response from two different use-case outputs: the result of adding a
 * rerouting and the result of reading one. Both overloads copy the dates, the rerouted and
 * destination sub-model and node, the mode and the value one to one, so a change to the response
 * shape must be made in both.
 */
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public static class WorksiteReroutingRequestOutputMapping
{
    extension(AddWorksiteReroutingOutput usecaseOutput)
    {
        public WorksiteReroutingRequestOutput ToRequestOutput()
        {
            // The Add output's Id is unwrapped through Value, while the Get mapping takes Id
            // directly; if that Id is a nullable value, a missing one throws here.
            WorksiteReroutingRequestOutput requestOutput = new()
            {
                Id = usecaseOutput.Id.Value,
                StartDate = usecaseOutput.StartDate,
                EndDate = usecaseOutput.EndDate,
                ReroutedSubModel = usecaseOutput.ReroutedSubModel,
                ReroutedNode = usecaseOutput.ReroutedNode,
                DestinationSubModel = usecaseOutput.DestinationSubModel,
                DestinationNode = usecaseOutput.DestinationNode,
                ModeId = usecaseOutput.ModeId,
                Value = usecaseOutput.Value
            };

            return requestOutput;
        }
    }

    extension(GetWorksiteReroutingOutput usecaseOutput)
    {
        public WorksiteReroutingRequestOutput ToRequestOutput()
        {
            WorksiteReroutingRequestOutput requestOutput = new()
            {
                Id = usecaseOutput.Id,
                StartDate = usecaseOutput.StartDate,
                EndDate = usecaseOutput.EndDate,
                ReroutedSubModel = usecaseOutput.ReroutedSubModel,
                ReroutedNode = usecaseOutput.ReroutedNode,
                DestinationSubModel = usecaseOutput.DestinationSubModel,
                DestinationNode = usecaseOutput.DestinationNode,
                ModeId = usecaseOutput.ModeId,
                Value = usecaseOutput.Value
            };

            return requestOutput;
        }
    }
}
