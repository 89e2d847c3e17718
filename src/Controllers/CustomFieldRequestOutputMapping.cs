/*
 * Turns use-case custom field outputs into response objects. A single field keeps its Id, and its
 * Value passes through unchanged unless the field's Type is exactly "list", in which case the
 * value is deserialized from JSON into a CustomFieldListRequestOutput. The collection form maps
 * each item the same way into a new list, and the list decoder is public so other presenters can
 * reuse it.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

using Lordetro.Aquadvanced.Worksites.Application.UseCases;

namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public static class CustomFieldRequestOutputMapping
{
    extension(CustomFieldOutput customFieldOutput)
    {
        public CustomFieldRequestOutput ToCustomFieldRequestOutput()
        {
            CustomFieldRequestOutput requestOutput = new()
            {
                Id = customFieldOutput.Id,
                Value = customFieldOutput.Type == "list"
                    ? ToCustomFieldListRequestOutput(customFieldOutput.Value)
                    : customFieldOutput.Value
            };

            return requestOutput;
        }
    }

    extension(IEnumerable<CustomFieldOutput> customFieldOutputs)
    {
        public List<CustomFieldRequestOutput> ToCustomFieldRequestOutputs()
        {
            List<CustomFieldRequestOutput> requestOutputs = customFieldOutputs.Select(ToCustomFieldRequestOutput).ToList();

            return requestOutputs;
        }
    }

    /// <summary>
    /// Because value is dynamic, the Deserialize overload is picked at run time from its actual
    /// type. Camel-case naming matches the JSON keys id and value, and AllowReadingFromString
    /// accepts quoted numbers: {"id":"3","value":"Red"} yields Id 3 and Value "Red". A null value
    /// returns null without deserializing.
    /// </summary>
    public static CustomFieldListRequestOutput ToCustomFieldListRequestOutput(dynamic value)
    {
        CustomFieldListRequestOutput output = value == null
            ? null
            : JsonSerializer.Deserialize<CustomFieldListRequestOutput>(value,
                new JsonSerializerOptions
                {
                    PropertyNamingPolicy = JsonNamingPolicy.CamelCase,
                    NumberHandling = JsonNumberHandling.AllowReadingFromString
                });

        return output;
    }
}
