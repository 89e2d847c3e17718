/*
 * Checks the reference lists, the static and dynamic settings, the OpenAPI document and how errors
 * turn into status codes. Each test runs on a new host, some with configuration settings that
 * change the user or the worksite context.
 */
using System.Net;

namespace Worksites.Tests;

public class ReferenceDataTests
{
    [Fact]
    public async Task AssetsAreThoseOfTheContextsDataContainer()
    {
        Assert.Equal(3, (await Api.Start().Get("assets")).GetArrayLength());
        // Switching the context's data container changes the asset list, and container 2 starts
        // with the other container's valve.
        var assets = await Api.Start("WorksiteContext:DataContainerId=2").Get("assets");
        Assert.Equal(Api.OtherContainerValve, assets[0].Str("id"));
    }

    [Theory]
    [InlineData("asset-types", "Pipe")]
    [InlineData("operators", "Network team")]
    [InlineData("reasons", "Repair")]
    [InlineData("status", "Planned")]
    [InlineData("units", "m3/h")]
    public async Task ListsAreTheShippedReferenceData(string route, string firstLabel) =>
        Assert.Equal(firstLabel, (await Api.Start().Get(route))[0].Str("label"));

    [Fact]
    public async Task ConstraintsOfAnAssetTypeAreKeptToThoseThatApplyToTheAsset()
    {
        var api = Api.Start();
        // Asset type 2 has two constraints, and naming the Valve keeps only constraint 3, the one
        // the configuration tests use by default.
        Assert.Equal(2, (await api.Get("constraints?assetTypeId=2")).GetArrayLength());
        var constraints = await api.Get($"constraints?assetTypeId=2&assetId={Api.Valve}");
        Assert.Equal("3", Assert.Single(constraints.EnumerateArray()).Str("id"));
    }

    [Theory]
    [InlineData("worksites", "priority", "High")]
    [InlineData("configurations", "impact", "Customers cut off")]
    public async Task CustomFieldSettingsWriteTheirValueAsJson(string category, string listId, string secondOption)
    {
        var settings = await Api.Start().Get($"custom-fields-settings/{category}");
        var list = settings.EnumerateArray().Single(setting => setting.Str("id") == listId);
        Assert.Equal(secondOption, list.GetProperty("value")[1].Str("value"));
    }

    [Fact]
    public async Task StaticSettingsGiveAnAdministratorEveryPermissionAndOthersTheirProfiles()
    {
        // The key path puts a single Report permission in the user's first profile, and without
        // IsAdministrator that is the whole permission list.
        var settings = await Api.Start("User:Profiles:0:Profiles:0:Permissions:0:Name=Report").Get("settings/static");
        Assert.True(settings.GetProperty("isReroutingActive").GetBoolean());
        Assert.Equal("Report", settings.GetProperty("permissions")[0].GetString());

        var administrator = await Api.Start("User:IsAdministrator=true", "User:Profiles:0:Profiles:0:Permissions:0:Name=Report").Get("settings/static");
        // As administrator, the same user gets every permission, led by the templates one,
        // whatever the profiles hold.
        Assert.Equal("Aquadvanced.Worksites.Templates", administrator.GetProperty("permissions")[0].GetString());
    }

    [Fact]
    public async Task DynamicSettingsComeFromTheWorksiteContextWhenThereIsOne()
    {
        var none = await Api.Start().Get("settings/dynamic");
        Assert.False(none.GetProperty("isReaOnly").GetBoolean());
        // Without a worksite context, minDate reads as an empty string through Str.
        Assert.Equal("", none.Str("minDate"));

        var context = await Api.Start("WorksiteContext:IsReadonly=true", "WorksiteContext:MinDate=2027-01-01").Get("settings/dynamic");
        Assert.True(context.GetProperty("isReaOnly").GetBoolean());
        // StartsWith allows for a time part after the date.
        Assert.StartsWith("2027-01-01", context.Str("minDate"));
    }

    [Fact]
    public async Task OpenApiDocumentListsTheActionsOfEveryController()
    {
        // The leading slash resolves from the host root, outside the module's base path.
        var document = await Api.Start().Get("/swagger/aqdvud.worksites.v1/swagger.json");
        var operations = document.GetProperty("paths").EnumerateObject().SelectMany(path => path.Value.EnumerateObject());
        // This counts the method entries under every path, so adding or removing an action changes
        // the 37.
        Assert.Equal(37, operations.Count());
    }

    [Fact]
    public async Task ApplicationExceptionsBecomePlainReplies()
    {
        var api = Api.Start();
        await api.Get($"worksites/{Guid.NewGuid()}", HttpStatusCode.NotFound);
        var errors = await api.Send("POST", "worksites", Api.Worksite(name: ""), HttpStatusCode.BadRequest);
        // The error object is keyed by field name, here Name, with the message as its value.
        Assert.Equal("A name is required", errors.Str("Name"));
        await Api.Start("WorksiteContext:IsReadonly=true").Send("POST", "worksites", Api.Worksite(), HttpStatusCode.Forbidden);
    }
}
