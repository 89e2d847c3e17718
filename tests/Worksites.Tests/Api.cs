/*
 * Helpers that every test class uses. Start builds a new host around Program on each call, so
 * clients from two calls don't share data, and applies each "key=value" setting to that host's
 * configuration. Send makes the request, asserts the status and parses the reply. Worksite and
 * Configuration give request bodies whose defaults fit together, and Create posts a worksite and
 * returns its id.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text.Json;
using Microsoft.AspNetCore.Mvc.Testing;

namespace Worksites.Tests;

/// <summary>
/// Starts the host program with its own in-memory store and calls the module over HTTP.
/// </summary>
internal static class Api
{
    public const string Pipe = "6a1f0c3e-2b4d-4e8a-9f10-000000000101";
    public const string Valve = "6a1f0c3e-2b4d-4e8a-9f10-000000000201";
    public const string OtherContainerValve = "6a1f0c3e-2b4d-4e8a-9f10-000000000202";

    public static HttpClient Start(params string[] settings)
    {
        var factory = new WebApplicationFactory<Program>().WithWebHostBuilder(builder =>
        {
            foreach (var setting in settings)
            {
                // A colon in the key reaches nested sections: "User:IsAdministrator=true" sets
                // IsAdministrator under User to "true". Only the text between the first and second
                // '=' becomes the value.
                builder.UseSetting(setting.Split('=')[0], setting.Split('=')[1]);
            }
        });

        // The trailing slash lets a relative uri such as "worksites" land under the module's path,
        // while one that starts with "/" resolves from the host root instead.
        return factory.CreateClient(new() { BaseAddress = new Uri("http://localhost/api/aqdvud.worksites/") });
    }

    public static async Task<JsonElement> Send(this HttpClient client, string method, string uri, object? body = null, HttpStatusCode expected = HttpStatusCode.OK)
    {
        var response = await client.SendAsync(new HttpRequestMessage(new HttpMethod(method), uri) { Content = body == null ? null : JsonContent.Create(body) });
        var text = await response.Content.ReadAsStringAsync();
        Assert.True(expected == response.StatusCode, $"{method} {uri}: {response.StatusCode} {text}");

        // An empty body gives a default element, and any property read on it throws.
        return text.Length == 0 ? default : JsonDocument.Parse(text).RootElement;
    }

    public static Task<JsonElement> Get(this HttpClient client, string uri, HttpStatusCode expected = HttpStatusCode.OK) =>
        client.Send("GET", uri, null, expected);

    public static object Worksite(string name = "Renewal", string start = "2027-01-01", string end = "2027-01-31", int statusId = 1, object[]? customFields = null) =>
        new { name, statusId, startDate = start, endDate = end, customFields };

    /// <summary>
    /// The default period of 5 to 10 January lies inside the default worksite's January, and
    /// constraint 3 is the one that applies to the Valve.
    /// </summary>
    public static object Configuration(string asset = Valve, int constraintId = 3, string start = "2027-01-05", string end = "2027-01-10", object[]? customFields = null) =>
        new { assetId = asset, constraintId, startDate = start, endDate = end, customFields };

    public static async Task<string> Create(this HttpClient client, object? worksite = null) =>
        (await client.Send("POST", "worksites", worksite ?? Worksite(), HttpStatusCode.Created)).Str("id");

    /// <summary>
    /// ToString gives numbers and booleans as their text, so Str("constraintId") can be compared
    /// with "2" and a boolean with "False".
    /// </summary>
    public static string Str(this JsonElement element, string name) => element.GetProperty(name).ToString();
}
