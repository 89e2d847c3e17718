using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public static class CustomFieldRequestInputMapping
{
    extension(CustomFieldRequestInput requestInput)
    {
        // The id is copied unchanged; only the value is converted to text.
        public CustomFieldInput ToUseCaseInput()
        {
            CustomFieldInput useCaseInput = new()
            {
                Id = requestInput.Id,
                Value = ConvertToStringFromJsonElement(requestInput.Value)
            };

            return useCaseInput;
        }
    }

    extension(IEnumerable<CustomFieldRequestInput> requestInputs)
    {
        public IEnumerable<CustomFieldInput> ToUseCaseInput()
        {
            // ToList makes the mapping run once, here, not each time the result is enumerated.
            IEnumerable<CustomFieldInput> useCaseInput = requestInputs.Select(ToUseCaseInput).ToList();

            return useCaseInput;
        }
    }

    // Les CustomFields doivent être des String
    // or on les récupere souvent soit sous forme de Json, soit sous forme de Array
    private static string ConvertToStringFromJsonElement(object value)
        => value?.ToString();
}
