namespace Lordetro.Aquadvanced.Worksites.API;

/// <summary>
/// Constants related to the API.
/// </summary>
public static class ApiConsts
{
    /// <summary>
    /// The group name of the Worksites API (v1).
    /// </summary>
    public const string WorksitesV1GroupName = "aqdvud.worksites.v1";
    
    /// <summary>
    /// The global prefix for Worksites APIs.
    /// </summary>
    public const string WorksitesApiPrefix = "aqdvud.worksites";
}
