/*
 * Exercises a worksite's configurations, each an asset and a constraint over a period. The tests
 * cover adding, reading, updating and deleting one or a list of ids, conflicts between worksites,
 * the export and extended listings, the checks and the read-only context. WithConfiguration starts
 * a host, creates a default worksite and adds the default configuration carrying Impact. It hands
 * back the client, the worksite id and that configuration's route, and every test starts its own
 * host.
 */
using System.Net;

namespace Worksites.Tests;

public class ConfigurationTests
{
    /// <summary>
    /// A list field sends its value as a JSON string of option id and label, and replies give it
    /// back as an object, which is why the asserts read value.id.
    /// </summary>
    private static readonly object[] Impact = [new { id = "impact", value = "{\"id\":2,\"value\":\"Customers cut off\"}" }];

    private static async Task<(HttpClient Api, string Worksite, string Route)> WithConfiguration(params string[] settings)
    {
        var api = Api.Start(settings);
        var id = await api.Create();
        var added = await api.Send("POST", $"worksites/{id}/configurations", Api.Configuration(customFields: Impact), HttpStatusCode.Created);
        return (api, id, $"worksites/{id}/configurations/{added.Str("id")}");
    }

    [Fact]
    public async Task AddGivesTheConfigurationWithItsListFieldAsIdAndValue()
    {
        var api = Api.Start();
        var added = await api.Send("POST", $"worksites/{await api.Create()}/configurations", Api.Configuration(customFields: Impact), HttpStatusCode.Created);
        Assert.False(added.GetProperty("forceWorksiteToInactive").GetBoolean());
        // The Impact value came back parsed, so its numeric id 2 reads as "2".
        Assert.Equal("2", added.GetProperty("customFields")[0].GetProperty("value").Str("id"));
    }

    [Fact]
    public async Task GetGivesTheWholeAsset()
    {
        var (api, _, route) = await WithConfiguration();
        Assert.Equal("Valve V-201", (await api.Get(route)).GetProperty("asset").Str("name"));
    }

    [Fact]
    public async Task UpdateChangesTheConfiguration()
    {
        var (api, _, route) = await WithConfiguration();
        var updated = await api.Send("PUT", route, Api.Configuration(Api.Pipe, 2));
        Assert.Equal("2", updated.Str("constraintId"));
        Assert.Equal(Api.Pipe, (await api.Get(route)).GetProperty("asset").Str("id"));
    }

    [Fact]
    public async Task DeleteOneOrSeveral()
    {
        var (api, id, route) = await WithConfiguration();
        await api.Send("DELETE", route);
        await api.Get(route, HttpStatusCode.NotFound);
        var first = (await api.Send("POST", $"worksites/{id}/configurations", Api.Configuration(), HttpStatusCode.Created)).Str("id");
        var second = (await api.Send("POST", $"worksites/{id}/configurations", Api.Configuration(), HttpStatusCode.Created)).Str("id");
        // Both ids go in one DELETE as a repeated ids query parameter, and with the first
        // configuration removed earlier, the worksite is left with none.
        await api.Send("DELETE", $"worksites/{id}/configurations?ids={first}&ids={second}");
        Assert.Equal(0, (await api.Get($"worksites/{id}")).GetProperty("configurations").GetArrayLength());
    }

    [Fact]
    public async Task AConflictMakesTheWorksiteInactiveAndIsListed()
    {
        var (api, first, _) = await WithConfiguration();
        var second = await api.Create();
        // This uses the same asset and constraint as the first worksite, but 11 to 12 January
        // starts the day after that worksite's 5 to 10 January ends. The next one uses those same
        // dates on the Pipe, another asset, so neither conflicts.
        var apart = await api.Send("POST", $"worksites/{second}/configurations", Api.Configuration(start: "2027-01-11", end: "2027-01-12"), HttpStatusCode.Created);
        var elsewhere = await api.Send("POST", $"worksites/{second}/configurations", Api.Configuration(Api.Pipe, 1), HttpStatusCode.Created);
        Assert.Equal("False|False", $"{apart.Str("forceWorksiteToInactive")}|{elsewhere.Str("forceWorksiteToInactive")}");

        // Sharing only 10 January with the first worksite on the same asset and constraint is
        // enough to conflict, so both ends count. The worksite turns inactive and lists the first
        // one as its sole conflict.
        var conflicting = await api.Send("POST", $"worksites/{second}/configurations", Api.Configuration(start: "2027-01-10", end: "2027-01-20"), HttpStatusCode.Created);
        Assert.True(conflicting.GetProperty("forceWorksiteToInactive").GetBoolean());
        Assert.False((await api.Get($"worksites/{second}")).GetProperty("isActive").GetBoolean());
        var conflicts = await api.Get($"worksites/{second}/conflicts");
        Assert.Equal(first, Assert.Single(conflicts.GetProperty("conflicts").EnumerateArray()).Str("conflictingWorksiteId"));
    }

    [Fact]
    public async Task ExportGivesTheOverlappingWorksitesInFull()
    {
        var (api, id, _) = await WithConfiguration();
        await api.Create(Api.Worksite(start: "2028-01-01", end: "2028-01-02"));
        var export = await api.Get("worksites/export?startDate=2027-01-01&endDate=2027-12-31");
        var worksite = Assert.Single(export.GetProperty("worksites").EnumerateArray());
        Assert.Equal("impact", worksite.GetProperty("configurations")[0].GetProperty("customFields")[0].Str("id"));
    }

    [Fact]
    public async Task ExtendedGivesTheActiveWorksitesOfTheSystemStatuses()
    {
        var (api, id, _) = await WithConfiguration();
        await api.Create(Api.Worksite(statusId: 3));
        var inactive = await api.Create();
        await api.Send("PUT", $"worksites/{inactive}", Api.Worksite());

        // There are three worksites: the first with status 1, one with status 3, and the one
        // updated without isActive. That last one is left out of both calls, and the status 3 one
        // only when system statuses are given, which yields 1 and then 2.
        var extended = await api.Get("worksites/extended?startDate=2027-01-01&endDate=2027-12-31&systemStatus=Planned&systemStatus=InProgress");
        var worksite = Assert.Single(extended.EnumerateArray());
        Assert.Equal(id, worksite.Str("id"));
        Assert.Equal("Customers cut off", worksite.GetProperty("configurations")[0].GetProperty("customFields")[0].GetProperty("value").Str("value"));
        Assert.Equal(2, (await api.Get("worksites/extended?startDate=2027-01-01&endDate=2027-12-31")).GetArrayLength());
    }

    [Fact]
    public async Task ChecksNotFoundAndReadOnly()
    {
        var (api, id, route) = await WithConfiguration();
        // An unknown asset, constraint 9, unit 9, an end before the start and an unknown custom
        // field each add a key to the error object. Order sorts the keys, so their order in the
        // reply doesn't matter.
        var errors = await api.Send("POST", $"worksites/{id}/configurations", new { assetId = Guid.NewGuid(), constraintId = 9, unitId = 9, startDate = "2027-02-01", endDate = "2027-01-01", customFields = new[] { new { id = "x", value = "1" } } }, HttpStatusCode.BadRequest);
        Assert.Equal(["AssetId", "ConstraintId", "CustomFields", "EndDate", "UnitId"], errors.EnumerateObject().Select(error => error.Name).Order());
        await api.Get($"worksites/{id}/configurations/{Guid.NewGuid()}", HttpStatusCode.NotFound);
        await api.Send("PUT", $"worksites/{Guid.NewGuid()}/configurations/{Guid.NewGuid()}", Api.Configuration(), HttpStatusCode.NotFound);
        await api.Get($"worksites/{Guid.NewGuid()}/conflicts", HttpStatusCode.NotFound);

        // A second host has its own store, so this worksite and route are unknown there, and
        // Forbidden coming back shows the read-only check runs before the lookup.
        var readOnly = Api.Start("WorksiteContext:IsReadonly=true");
        await readOnly.Send("POST", $"worksites/{id}/configurations", Api.Configuration(), HttpStatusCode.Forbidden);
        await readOnly.Send("PUT", route, Api.Configuration(), HttpStatusCode.Forbidden);
        await readOnly.Send("DELETE", route, null, HttpStatusCode.Forbidden);
        await readOnly.Send("DELETE", $"worksites/{id}/configurations?ids={id}", null, HttpStatusCode.Forbidden);
    }
}
