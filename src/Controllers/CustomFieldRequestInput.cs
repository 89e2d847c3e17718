/*
 * Request body item carrying one custom field's identifier and raw value.
 */
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class CustomFieldRequestInput
{
    public required string Id { get; set; }
    public required object Value { get; set; }
}
