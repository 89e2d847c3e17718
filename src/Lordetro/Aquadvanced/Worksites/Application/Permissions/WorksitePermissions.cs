/*
 * Declares the single worksite-template permission and lists it in AllPermissions. It also adds to
 * IAuthorizationChecker an extension method that awaits IsGrantedAsync with that permission's name
 * and throws ForbiddenException when the permission is not granted.
 */
using Lordetro.Aquadvanced.Worksites.Application.Exceptions;
using Lordetro.Em2s.Application.Authorization;

namespace Lordetro.Aquadvanced.Worksites.Application.Permissions;

public static class WorksitePermissions
{
    public static readonly Permission Templates = new() { Name = "Aquadvanced.Worksites.Templates" };

    public static IReadOnlyCollection<Permission> AllPermissions { get; } = [Templates];

    extension(IAuthorizationChecker authorizationChecker)
    {
        public async Task AssertThatUserCanAccessWorksiteTemplates()
        {
            if (!await authorizationChecker.IsGrantedAsync(Templates.Name))
            {
                throw new ForbiddenException("The user may not access worksite templates");
            }
        }
    }
}
