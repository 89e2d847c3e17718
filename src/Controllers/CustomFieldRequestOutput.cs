/*
 * Response shapes for custom fields: a decoded list item, and a field with any value.
 */
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

public class CustomFieldListRequestOutput
{
    public int Id { get; set; }
    public string Value { get; set; }
}

public class CustomFieldRequestOutput
{
    public string Id { get; set; }
    public object Value { get; set; }
}
