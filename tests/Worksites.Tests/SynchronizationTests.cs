/*
 * Covers pushing worksites from an external application, here GIS, keyed by their external ids.
 * Sent builds a worksite as such an application sends it, and Configurations builds one Valve
 * configuration with constraint 3 ending 5 March. Ids reads a list of ids from the reply, which
 * also carries logs, inactive worksites and unknown fields.
 */
using System.Net;
using System.Text.Json;

namespace Worksites.Tests;

public class SynchronizationTests
{
    private static object Sent(string id, string name = "External", string start = "2027-03-01", object[]? configurations = null, object[]? customFields = null) =>
        new { id, name, statusId = 1, description = "", startDate = start, endDate = "2027-03-10", configurations, customFields };

    private static object[] Configurations(string start, params object[] customFields) =>
        [new { assetId = Api.Valve, constraintId = 3, startDate = start, endDate = "2027-03-05", customFields }];

    private static IEnumerable<string> Ids(JsonElement result, string name) =>
        result.GetProperty(name).EnumerateArray().Select(id => id.GetString()!);

    [Fact]
    public async Task SynchronizeAddsUpdatesAndDeletesTheApplicationsWorksites()
    {
        var api = Api.Start();
        await api.Send("POST", "external/synchronize/GIS", new[] { Sent("E1"), Sent("E2") });
        // The second call drops E2 and brings E3, so E3 is added, E1 updated and E2 deleted. The
        // three lists are joined in that order for one assert, and three logs come back.
        var result = await api.Send("POST", "external/synchronize/GIS", new[] { Sent("E1", "Renamed"), Sent("E3") });

        Assert.Equal(["E3", "E1", "E2"], Ids(result, "addedWorksitesIds").Concat(Ids(result, "updatedWorksitesIds")).Concat(Ids(result, "deletedWorksitesIds")));
        Assert.Equal(3, result.GetProperty("logs").GetArrayLength());
        var worksite = Assert.Single((await api.Get("worksites?startDate=2027-01-01&endDate=2027-12-31")).EnumerateArray(), w => w.Str("name") == "Renamed");
        var read = await api.Get($"worksites/{worksite.Str("id")}");
        // The renamed worksite keeps the application and external id it came with.
        Assert.Equal("GIS E1", $"{read.Str("externApplication")} {read.Str("externId")}");
    }

    [Fact]
    public async Task SynchronizeWithAPeriodReplacesItsConfigurationsAndMakesConflictingWorksitesInactive()
    {
        var api = Api.Start();
        await api.Send("POST", "external/synchronize/GIS", new[] { Sent("E1", configurations: Configurations("2027-03-01")), Sent("Later", start: "2027-03-09") });
        // With a period, only 1 to 8 March is in play: Later starts on the 9th, so it is not
        // deleted though absent, and E1's configuration is replaced, not added to. E2's 4 to 5
        // March overlaps E1's new 2 to 5 March on the same asset and constraint, and E2 is the one
        // listed inactive.
        var result = await api.Send("POST", "external/SynchronizeWorksitesAndConfigurations/GIS?startDate=2027-03-01&endDate=2027-03-08",
            new[] { Sent("E1", configurations: Configurations("2027-03-02")), Sent("E2", configurations: Configurations("2027-03-04")) });

        Assert.Equal(["E2"], Ids(result, "inactiveWorksites"));
        Assert.Empty(Ids(result, "deletedWorksitesIds"));
        var worksites = await api.Get("worksites/export?startDate=2027-03-01&endDate=2027-03-10");
        var e1 = worksites.GetProperty("worksites").EnumerateArray().Single(w => w.Str("externId") == "E1");
        Assert.StartsWith("2027-03-02", Assert.Single(e1.GetProperty("configurations").EnumerateArray()).Str("startDate"));
    }

    [Fact]
    public async Task UnknownFieldsAreLeftOutAndReportedWithTheirCategory()
    {
        var api = Api.Start();
        var result = await api.Send("POST", "external/synchronize/GIS", new[]
        {
            Sent("E1", configurations: Configurations("2027-03-01", new { id = "ghost", value = "g" }), customFields: [new { id = "mystery", value = "1" }, new { id = "contractorReference", value = "C" }])
        });

        var unknown = result.GetProperty("unknownFields");
        // Category 0 holds the worksite's unknown fields and category 1 the configurations'
        // unknown fields, which nest one more unknownFields level.
        Assert.Equal("0 mystery", $"{unknown[0].Str("category")} {unknown[0].GetProperty("unknownFields")[0].Str("id")}");
        Assert.Equal("1 ghost", $"{unknown[1].Str("category")} {unknown[1].GetProperty("unknownFields")[0].GetProperty("unknownFields")[0].Str("id")}");
        var worksite = (await api.Get("worksites/export?startDate=2027-03-01&endDate=2027-03-10")).GetProperty("worksites")[0];
        // The known text field is kept, while the unknown one is left out of the stored worksite.
        Assert.Equal("contractorReference", Assert.Single(worksite.GetProperty("customFields").EnumerateArray()).Str("id"));
    }

    [Fact]
    public async Task AWorksiteThatFailsTheChecksIsSkippedWithAnErrorLog()
    {
        var result = await Api.Start().Send("POST", "external/synchronize/GIS", new[] { Sent("Bad", name: ""), Sent("Good") });

        Assert.Equal(["Good"], Ids(result, "addedWorksitesIds"));
        var log = result.GetProperty("logs")[0];
        // The empty name fails the checks, so Bad is skipped and logged with severity 2, while
        // Good is still added.
        Assert.Equal("Bad 2", $"{log.Str("worksiteId")} {log.Str("severity")}");
    }
}
