// ReSharper disable once CheckNamespace
namespace Lordetro.Aquadvanced.Worksites.API.Controllers;

/// <summary>
/// Category of a custom field.
/// </summary>
public enum CustomFieldCategoryDto
{
    /// <summary>
    /// Worksite custom field category.
    /// </summary>
    Worksite = 0,

    /// <summary>
    /// Configuration custom field category.
    /// </summary>
    Configuration = 1
}
