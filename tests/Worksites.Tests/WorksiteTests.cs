/*
 * Covers worksites themselves: create, read, update, delete, listing by period, history, cloning,
 * reroutings, the checks, lookups that must fail and the read-only context. Fields holds one list
 * field and one text field. Rerouting builds a rerouting from 2 to 3 January, inside the default
 * worksite's month, with an end and a destination node that tests can change.
 */
using System.Net;

namespace Worksites.Tests;

public class WorksiteTests
{
    /// <summary>
    /// The list field's value is a JSON string of option id and label, while the text field's value
    /// is plain text.
    /// </summary>
    private static readonly object[] Fields = [new { id = "priority", value = "{\"id\":2,\"value\":\"High\"}" }, new { id = "contractorReference", value = "C-42" }];

    private static object Rerouting(string end = "2027-01-03", string node = "N2") => new
    {
        startDate = "2027-01-02", endDate = end, reroutedSubModel = "A", reroutedNode = "N1",
        destinationSubModel = "B", destinationNode = node, modeId = 1, value = 2.5
    };

    [Fact]
    public async Task CreateKeepsTheCustomFieldsWithTheirType()
    {
        var created = await Api.Start().Send("POST", "worksites", Api.Worksite(customFields: Fields), HttpStatusCode.Created);
        Assert.True(Guid.TryParse(created.Str("id"), out _));
        // The list field's type comes back with it, and the text value stays as sent.
        Assert.Equal("list", created.GetProperty("customFields")[0].Str("type"));
        Assert.Equal("C-42", created.GetProperty("customFields")[1].Str("value"));
    }

    [Fact]
    public async Task GetGivesAListFieldAsIdAndValue()
    {
        var api = Api.Start();
        var worksite = await api.Get($"worksites/{await api.Create(Api.Worksite(customFields: Fields))}");
        // Read back, the list field's value is an object whose value is the option label.
        Assert.Equal("High", worksite.GetProperty("customFields")[0].GetProperty("value").Str("value"));
    }

    [Fact]
    public async Task UpdateChangesEveryField()
    {
        var api = Api.Start();
        var id = await api.Create();
        await api.Send("PUT", $"worksites/{id}", new { name = "New", code = "C", operatorId = 2, reasonId = 1, customReason = "R", startDate = "2027-02-01", endDate = "2027-02-02", statusId = 2, description = "D", isActive = false });
        var worksite = await api.Get($"worksites/{id}");
        // Str turns numbers and the boolean into text, so every field can be checked in one joined
        // string.
        Assert.Equal("New|C|2|1|R|2|D|False", string.Join("|", new[] { "name", "code", "operatorId", "reasonId", "customReason", "statusId", "description", "isActive" }.Select(name => worksite.Str(name))));
        Assert.StartsWith("2027-02-02", worksite.Str("endDate"));
    }

    [Fact]
    public async Task DeleteRemovesTheWorksite()
    {
        var api = Api.Start();
        var id = await api.Create();
        await api.Send("DELETE", $"worksites/{id}");
        await api.Get($"worksites/{id}", HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task ListGivesTheWorksitesWhosePeriodOverlaps()
    {
        var api = Api.Start();
        var id = await api.Create(Api.Worksite(start: "2027-01-01", end: "2027-01-31"));
        await api.Create(Api.Worksite(start: "2027-03-01", end: "2027-03-31"));
        // The January worksite overlaps the query only on 31 January, so a shared end day counts,
        // while the March one falls outside.
        var worksites = await api.Get("worksites?startDate=2027-01-31&endDate=2027-02-15");
        Assert.Equal(id, Assert.Single(worksites.EnumerateArray()).Str("id"));
    }

    [Fact]
    public async Task HistoryHasAnEntryForEachCreateAndUpdate()
    {
        var api = Api.Start();
        var id = await api.Create();
        await api.Send("PUT", $"worksites/{id}", Api.Worksite(name: "Second", statusId: 2));
        var history = await api.Get($"worksites/{id}/history");
        // There is one entry for the create and one for the update, in that order, each with the
        // name it had then. The user id is the configured user's.
        Assert.Equal(["Renewal", "Second"], history.EnumerateArray().Select(entry => entry.Str("name")));
        Assert.Equal("2b7e1516-28ae-4d2a-a6f7-000000000001", history[1].Str("userId"));
    }

    [Fact]
    public async Task CloneCopiesWithNewIdsAndItsOwnHistory()
    {
        var api = Api.Start();
        var id = await api.Create(Api.Worksite(customFields: Fields));
        var rerouting = await api.Send("POST", $"worksites/{id}/reroutings", Rerouting(), HttpStatusCode.Created);
        var clone = await api.Send("POST", $"worksites/{id}/clone", null, HttpStatusCode.Created);
        Assert.NotEqual(id, clone.Str("id"));
        Assert.NotEqual(rerouting.Str("id"), clone.GetProperty("reroutings")[0].Str("id"));
        Assert.Equal(2, clone.GetProperty("customFields").GetArrayLength());
        // The clone's history starts with a single entry of its own rather than a copy of the
        // source's history.
        Assert.Equal(1, (await api.Get($"worksites/{clone.Str("id")}/history")).GetArrayLength());
    }

    [Fact]
    public async Task ReroutingIsAddedAndRead()
    {
        var api = Api.Start();
        var id = await api.Create();
        var added = await api.Send("POST", $"worksites/{id}/reroutings", Rerouting(), HttpStatusCode.Created);
        Assert.Equal("N2", (await api.Get($"worksites/{id}/reroutings/{added.Str("id")}")).Str("destinationNode"));
    }

    [Fact]
    public async Task ReroutingIsUpdatedAndDeleted()
    {
        var api = Api.Start();
        var id = await api.Create();
        var route = $"worksites/{id}/reroutings/{(await api.Send("POST", $"worksites/{id}/reroutings", Rerouting(), HttpStatusCode.Created)).Str("id")}";
        await api.Send("PUT", route, Rerouting(node: "N3"));
        Assert.Equal("N3", (await api.Get(route)).Str("destinationNode"));
        // Replace turns the single rerouting route into the list delete,
        // ".../reroutings?ids={id}", with one id.
        await api.Send("DELETE", $"{route.Replace("/reroutings/", "/reroutings?ids=")}");
        await api.Get(route, HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task ChecksGiveBadRequestWithTheFailingFields()
    {
        var api = Api.Start();
        var errors = await api.Send("POST", "worksites", new { name = "W", statusId = 9, operatorId = 9, reasonId = 9, startDate = "2027-02-01", endDate = "2027-01-01", customFields = new[] { new { id = "x", value = "1" } } }, HttpStatusCode.BadRequest);
        // Status, operator and reason 9, an end before the start and an unknown custom field each
        // add a key, while the valid name adds none.
        Assert.Equal(["CustomFields", "EndDate", "OperatorId", "ReasonId", "StatusId"], errors.EnumerateObject().Select(error => error.Name).Order());
        var id = await api.Create();
        // This ends on 1 January, before the rerouting's fixed 2 January start.
        await api.Send("POST", $"worksites/{id}/reroutings", Rerouting(end: "2027-01-01"), HttpStatusCode.BadRequest);
        await api.Get("worksites?startDate=2027-02-01&endDate=2027-01-01", HttpStatusCode.BadRequest);
    }

    [Fact]
    public async Task UnknownIdsAndOtherDataContainersAreNotFound()
    {
        var id = await Api.Start().Create();
        var api = Api.Start();
        var otherContainer = await api.Create();
        await Api.Start("WorksiteContext:DataContainerId=2").Get($"worksites/{otherContainer}", HttpStatusCode.NotFound);
        // Each Start has its own store, so a worksite made on the first host is unknown here.
        await api.Get($"worksites/{id}", HttpStatusCode.NotFound);
        await api.Get($"worksites/{otherContainer}/reroutings/{Guid.NewGuid()}", HttpStatusCode.NotFound);
        // Deleting an unknown rerouting id is refused as not found rather than passed over.
        await api.Send("DELETE", $"worksites/{otherContainer}/reroutings?ids={Guid.NewGuid()}", null, HttpStatusCode.NotFound);
    }

    [Fact]
    public async Task EveryChangeIsForbiddenWhenTheContextIsReadOnly()
    {
        var api = Api.Start("WorksiteContext:IsReadonly=true");
        var id = Guid.NewGuid();
        foreach (var (method, route) in new[] { ("POST", "worksites"), ("PUT", $"worksites/{id}"), ("DELETE", $"worksites/{id}"), ("POST", $"worksites/{id}/clone"), ("POST", $"worksites/{id}/reroutings"), ("PUT", $"worksites/{id}/reroutings/{id}"), ("DELETE", $"worksites/{id}/reroutings?ids={id}") })
        {
            // The ids are random, so Forbidden coming back shows the read-only check runs before
            // any lookup. Each route gets a body of its own kind, so validation can't be the
            // cause.
            await api.Send(method, route, route.Contains("rerouting") ? Rerouting() : Api.Worksite(), HttpStatusCode.Forbidden);
        }
    }
}
