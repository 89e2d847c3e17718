/*
 * Tests worksite templates. WithTemplate creates a worksite with the default Valve configuration,
 * copies it into a template by PUT on its id, and returns the template id. Templates have their
 * own configurations, reached through the worksite routes with isTemplate=true. A template is
 * applied to a worksite by GET, which lists what cannot be added, and by POST, which adds the
 * rest.
 */
using System.Net;

namespace Worksites.Tests;

public class TemplateTests
{
    private const string Templates = "worksite-templates";

    private static async Task<(HttpClient Api, string Template)> WithTemplate(params string[] settings)
    {
        var api = Api.Start(settings);
        var id = await api.Create();
        await api.Send("POST", $"worksites/{id}/configurations", Api.Configuration(), HttpStatusCode.Created);
        return (api, (await api.Send("PUT", $"{Templates}/{id}")).Str("id"));
    }

    [Fact]
    public async Task CreateCopiesTheWorksiteWithWhoMadeIt()
    {
        var (api, template) = await WithTemplate();
        var listed = Assert.Single((await api.Get(Templates)).EnumerateArray());
        Assert.Equal(template, listed.Str("id"));
        // This is the user id the ConfiguredUser scheme reads from User:Id in the host's
        // configuration, so the test expects that value to be set there.
        Assert.Equal("2b7e1516-28ae-4d2a-a6f7-000000000001", listed.Str("createdBy"));
        Assert.Equal(Api.Valve, listed.GetProperty("configurations")[0].Str("assetId"));
    }

    [Fact]
    public async Task TemplateConfigurationsAreReadAndChangedWithIsTemplate()
    {
        var (api, template) = await WithTemplate();
        var added = await api.Send("POST", $"worksites/{template}/configurations?isTemplate=true", Api.Configuration(Api.Pipe, 1), HttpStatusCode.Created);
        var route = $"worksites/{template}/configurations/{added.Str("id")}?isTemplate=true";
        await api.Send("PUT", route, Api.Configuration(Api.Pipe, 2));
        Assert.Equal("2", (await api.Get(route)).Str("constraintId"));
        await api.Send("DELETE", route);
        await api.Get(route, HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task ErrorsSayWhyAConfigurationCannotBeAddedAndTheOthersAreAdded()
    {
        var (api, template) = await WithTemplate();
        // The template now holds the Valve with constraint 3, the other container's valve and the
        // Pipe. The June worksite already has the Valve with constraint 3, so two of the three
        // cannot be added.
        await api.Send("POST", $"worksites/{template}/configurations?isTemplate=true", Api.Configuration(Api.OtherContainerValve, 4), HttpStatusCode.Created);
        await api.Send("POST", $"worksites/{template}/configurations?isTemplate=true", Api.Configuration(Api.Pipe, 1), HttpStatusCode.Created);
        var worksite = await api.Create(Api.Worksite(start: "2027-06-01", end: "2027-06-30"));
        await api.Send("POST", $"worksites/{worksite}/configurations", Api.Configuration(start: "2027-06-01", end: "2027-06-02"), HttpStatusCode.Created);

        var errors = await api.Get($"{Templates}/{template}/{worksite}");
        Assert.Equal(["The worksite already has this constraint on this asset", "The asset is not selectable in this data container"], errors.EnumerateArray().Select(error => error.Str("reason")));

        var result = await api.Send("POST", $"{Templates}/{template}/{worksite}");
        var added = Assert.Single(result.GetProperty("addedConfigurations").EnumerateArray());
        Assert.Equal(Api.Pipe, added.Str("assetId"));
        // The added configuration ends with the worksite on 30 June, not with the template's 10
        // January.
        Assert.StartsWith("2027-06-30", added.Str("endDate"));
        Assert.Equal(2, result.GetProperty("notAddedConfigurations").GetArrayLength());
    }

    [Fact]
    public async Task DeleteRemovesTheTemplate()
    {
        var (api, template) = await WithTemplate();
        await api.Send("DELETE", $"{Templates}/{template}");
        Assert.Equal(0, (await api.Get(Templates)).GetArrayLength());
        // A second delete finds nothing to remove.
        await api.Send("DELETE", $"{Templates}/{template}", null, HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task ForbiddenWithoutThePermissionOrWhenReadOnlyAndNotFoundForUnknownIds()
    {
        var (api, template) = await WithTemplate();
        await api.Get($"{Templates}/{template}/{Guid.NewGuid()}", HttpStatusCode.NotFound);
        await api.Send("POST", $"{Templates}/{Guid.NewGuid()}/{Guid.NewGuid()}", null, HttpStatusCode.NotFound);
        await api.Send("PUT", $"{Templates}/{Guid.NewGuid()}", null, HttpStatusCode.NotFound);

        // A user whose only permission is Report is refused, and an administrator with the same
        // profile is let in. A read-only context refuses even the list.
        await Api.Start("User:Profiles:0:Profiles:0:Permissions:0:Name=Report").Get(Templates, HttpStatusCode.Forbidden);
        await Api.Start("User:IsAdministrator=true", "User:Profiles:0:Profiles:0:Permissions:0:Name=Report").Get(Templates);
        await Api.Start("WorksiteContext:IsReadonly=true").Get(Templates, HttpStatusCode.Forbidden);
    }
}
