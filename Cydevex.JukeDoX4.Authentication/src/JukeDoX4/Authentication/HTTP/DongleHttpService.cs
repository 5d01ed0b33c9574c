/*
 * Talks to a remote dongle licensing endpoint over HTTP: Dongles fetches the list with a GET, and
 * Create posts one dongle as JSON. Each request gets its headers from the injected ISecurity
 * before it is sent through the shared HttpClient. Response bodies are read as strings and passed
 * to the static parsers, which unwrap the "dongles" or "dongle" property and turn anything else
 * into a JsonException.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Authentication.HTTP;

[Logging("StaticLogger", "_logger")]
public sealed class DongleHttpService
{
    private const string Uri = @"https://licensing.example/cgi-bin/jukedox4/api/3/dongles";
    private readonly HttpClient _httpClient;
    private readonly ISecurity _security;
    /// <summary>
    /// Used only when serializing Create's payload, so null-valued Dongle properties are left out
    /// of the POST body; both parsers deserialize with default options.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions = new()
    {
        DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
    };

    [IgnoreDataMember]
    private readonly ILogger<DongleHttpService> _logger = LogManager.CreateLogger<DongleHttpService>();

    public DongleHttpService(HttpClient httpClient, ISecurity security)
    {
        _httpClient = httpClient;
        _security = security;
    }
    public async Task<IReadOnlyList<Dongle>> Dongles()
    {
        using var request = new HttpRequestMessage(HttpMethod.Get, Uri);

        // Called on every request before sending; each call builds a new request, so headers never
        // carry over between calls.
        _security.SetHeaders(request);

        using var response = await _httpClient.SendAsync(request);
        // The body is parsed whatever the HTTP status code, so an error response shows up as a
        // JsonException from the parser, not here.
        var jsonString = await response.Content.ReadAsStringAsync();
        return Parse(jsonString);
    }
    public async Task<Dongle> Create(Dongle dongle)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, Uri);

        _security.SetHeaders(request);
        // A dongle that serializes to JSON null yields a null node and is rejected here, before
        // anything is sent.
        var jsonNode = JsonSerializer.SerializeToNode(dongle, _jsonSerializerOptions) ?? throw new JsonException(@"送信データの変換に失敗しました。"); ;
        request.Content = new StringContent(jsonNode.ToJsonString(), Encoding.UTF8, @"application/json");
        using var response = await _httpClient.SendAsync(request);
        var jsonString = await response.Content.ReadAsStringAsync();

        return Parse2(jsonString);
    }

    [IgnoreDataMember]
    static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(DongleHttpService));

    internal static IReadOnlyList<Dongle> Parse(string json)
    {
        // Returns null when the body is the JSON literal null; a body that is not an object makes
        // AsObject throw instead of reaching the final throw.
        var jsonNode = JsonNode.Parse(json);
        if (jsonNode is not null)
        {
            var jsonObject = jsonNode.AsObject();
            if (jsonObject is not null && jsonObject.TryGetPropertyValue(@"dongles", out var dongleListNode))
            {
                // Expects a body shaped like {"dongles": [...]}; an explicit null array also ends
                // in a JsonException.
                return JsonSerializer.Deserialize<IReadOnlyList<Dongle>>(dongleListNode) ?? throw new JsonException();
            }
        }
        throw new JsonException("");
    }
    internal static Dongle Parse2(string json)
    {
        var jsonNode = JsonNode.Parse(json);
        if (jsonNode is not null)
        {
            var jsonObject = jsonNode.AsObject();
            if (jsonObject is not null)
            {
                // When both "dongle" and "error" are present, "dongle" wins and no error is
                // raised.
                if (jsonObject.TryGetPropertyValue(@"dongle", out var dongleNode))
                {
                    return JsonSerializer.Deserialize<Dongle>(dongleNode) ?? throw new JsonException();
                }
                if (jsonObject.TryGetPropertyValue(@"error", out var errorNode))
                {
                    // A null error value falls through to the empty-message throw below; a
                    // non-string value makes GetValue throw instead.
                    if (errorNode?.GetValue<string>() is string errorMessage)
                    {
                        throw new JsonException(errorMessage);
                    }
                }
            }
        }
        throw new JsonException("");
    }
}
