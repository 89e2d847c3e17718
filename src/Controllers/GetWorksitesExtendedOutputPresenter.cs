/*
 * Rewrites list-typed custom field values in place across extended worksite outputs, at worksite
 * level and on each configuration, using the shared list decoder.
 */
using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public static class GetWorksitesExtendedOutputPresenter
{
    extension(List<GetWorksitesExtendedOutput> outputs)
    {
        public List<GetWorksitesExtendedOutput> FormatCustomFieldsOutputs()
        {

            // Iterates over a copy but returns the original list, whose items were changed in
            // place; each output and its Configurations need non-null CustomFields collections.
            foreach (GetWorksitesExtendedOutput output in outputs.ToList())
            {
                FormatCustomFields(output.CustomFields);
                foreach (GetWorksitesExtendedConfigurationOutput configOutput in output.Configurations)
                {
                    FormatCustomFields(configOutput.CustomFields);
                }
            }

            return outputs;
        }
    }

    private static void FormatCustomFields(IEnumerable<GetWorksitesExtendedCustomFieldOutput> customFields)
    {
        foreach (GetWorksitesExtendedCustomFieldOutput customFieldOutput in customFields)
        {
            // Null values and non-list types are left as they are.
            if (customFieldOutput.Value != null && customFieldOutput.Type == "list")
            {
                customFieldOutput.Value = CustomFieldRequestOutputMapping.ToCustomFieldListRequestOutput(customFieldOutput.Value);
            }
        }
    }
}
