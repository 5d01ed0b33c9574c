/*
 * Sends license requests as JSON to a licensing server and turns each reply into a License3 or an
 * exception. Activation (awaited) and expansion (blocking) build the same POST: per-request
 * security headers, a body serialized without null properties, and a relative path resolved
 * against the client's base address. Both replies go through the same parsing rules: a "license"
 * property wins, an "error" string becomes an exception, and anything else raises JsonException
 * with the raw text.
 */
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cydevex.Extensions.Logging;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Authentication.HTTP;

/// <summary>
/// アクティベートとExpand用のHTTP通信クラス
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial class UserActionHttpService
{
    private readonly HttpClient _httpClient;
    private readonly ISecurity _security;
    /// <summary>
    /// Unset (null) request properties are left out of the body entirely instead of being sent as
    /// null.
    /// </summary>
    private readonly JsonSerializerOptions _jsonSerializerOptions = new() { DefaultIgnoreCondition = System.Text.Json.Serialization.JsonIgnoreCondition.WhenWritingNull };
    
    public UserActionHttpService(HttpClient httpClient, ISecurity security)
    {
        _httpClient = httpClient;
        // A base address already set on the client (AuthenticationOption.LicenseServer) takes the
        // place of the fixed one.
        _httpClient.BaseAddress ??= new Uri(ServerUri);
        _security = security;
    }
    
    public async Task<License3> ActivateAsync(LicenseRequest activateRequest)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, UserUri);
        _security.SetHeaders(request);
        
        // SerializeToNode yields null only when the request itself serializes to JSON null (a null
        // argument), which is turned into a JsonException.
        var jsonNode = JsonSerializer.SerializeToNode(activateRequest, _jsonSerializerOptions) ?? throw new JsonException();
        
        request.Content = new StringContent(
            jsonNode.ToJsonString(),
            Encoding.UTF8,
            "application/json");
        // The HTTP status code is not inspected; whatever body arrives goes to ParseJson.
        using var response = await _httpClient.SendAsync(request);
        return ParseJson(await response.Content.ReadAsStringAsync());
    }
    
    /// <summary>
    /// Blocking counterpart of ActivateAsync that posts to the expand path and reads the body
    /// through a UTF-8 stream.
    /// </summary>
    public License3 Expand(LicenseRequest activateRequest)
    {
        using var request = new HttpRequestMessage(HttpMethod.Post, ExpandUri);
        _security.SetHeaders(request);
        
        var jsonNode = JsonSerializer.SerializeToNode(activateRequest, _jsonSerializerOptions) ?? throw new JsonException();
        
        request.Content = new StringContent(
            jsonNode.ToJsonString(),
            Encoding.UTF8,
            "application/json");

        using var response = _httpClient.Send(request);

        response.Content.ReadAsStringAsync();

        using var stream = response.Content.ReadAsStream();
        using var reader = new StreamReader(stream, Encoding.UTF8);
        return ParseJson(reader.ReadToEnd());

        // Calls to ParseJson inside Expand resolve to this local function, which has the same
        // logic as the static one.
        License3 ParseJson(string json)
        {
            var jsonNode = JsonNode.Parse(json);
            if (jsonNode?.AsObject() is { } jsonObject)
            {
                if (jsonObject.TryGetPropertyValue("license", out var licenseNode))
                {
                    return licenseNode.Deserialize<License3>() ?? throw new JsonException();
                }
                
                if (jsonObject.TryGetPropertyValue("error", out var errorNode) &&
                    errorNode?.GetValue<string?>() is { } errorString)
                {
                    throw new Exception(errorString);
                }
            }

            throw new JsonException(json);
        }
    }

    /// <summary>
    /// Example: {"license":{...}} deserializes to License3, {"error":"expired"} throws
    /// Exception("expired"), and {} or {"error":null} throws JsonException carrying the body; a
    /// non-object root makes AsObject throw.
    /// </summary>
    internal static License3 ParseJson(string json)
    {
        var jsonNode = JsonNode.Parse(json);
        if (jsonNode?.AsObject() is { } jsonObject)
        {
            if (jsonObject.TryGetPropertyValue("license", out var licenseNode))
            {
                return licenseNode.Deserialize<License3>() ?? throw new JsonException();
            }
                
            // GetValue throws if "error" holds a non-string such as a number.
            if (jsonObject.TryGetPropertyValue("error", out var errorNode) &&
                errorNode?.GetValue<string?>() is { } errorString)
            {
                throw new Exception(errorString);
            }
        }

        throw new JsonException(json);
    }

    /// <summary>
    /// Paths have no leading slash, so they are appended after the trailing "api/3/" segment.
    /// </summary>
    private static readonly string ServerUri = "https://licensing.example/cgi-bin/jukedox4/api/3/";
    private static readonly string UserUri = "user";
    private static readonly string ExpandUri = "user-extend";
    
}
