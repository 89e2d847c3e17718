/*
 * Maps an update request body onto the use-case UpdateWorksiteInput, copying scalar members
 * directly. Custom fields go through the collection mapping, which turns each field value into its
 * ToString text and materializes the result as a list; a null collection passes through as null.
 */
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public static class UpdateWorksiteRequestInputMapping
{
    extension(UpdateWorksiteRequestInput requestInput)
    {
        public UpdateWorksiteInput ToUseCaseInput()
        {
            UpdateWorksiteInput useCaseInput = new()
            {
                Name = requestInput.Name,
                Code = requestInput.Code,
                OperatorId = requestInput.OperatorId,
                ReasonId = requestInput.ReasonId,
                CustomReason = requestInput.CustomReason,
                StartDate = requestInput.StartDate,
                EndDate = requestInput.EndDate,
                StatusId = requestInput.StatusId,
                Description = requestInput.Description,
                CustomFields = requestInput.CustomFields?.ToUseCaseInput(),
                IsActive = requestInput.IsActive
            };

            return useCaseInput;
        }
    }
}
