/*
 * Records the outcome of a managed-info request. A failed record carries empty strings,
 * DateTime.MinValue and an error message, and ParseAsync turns every failure into such a record.
 */
using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Voices.Azure.Cloud.Profiles.Managed;

/// <summary>
/// Created holds local time (DateTime.Now) when parsing succeeded, and Message is "OK" in that
/// case.
/// </summary>
public sealed record ManagedAzureVoiceInfo(
    bool Succeed,
    string AccessToken,
    string ListVoicesEndPoint,
    string SynthesizeendPoint,
    DateTime Created,
    string Message)
{
    /// <summary>
    /// Reads the managed-info JSON (AccessToken, ListVoicesEndPoint and SynthesizeEndPoint, names
    /// matched without case). Like the token parser, every failure becomes a failed record.
    /// </summary>
    public static async ValueTask<ManagedAzureVoiceInfo> ParseAsync(HttpResponseMessage response, bool disposeResponse, CancellationToken cancellationToken)
    {
        try
        {
            // A non-success status returns before the body is read.
            if (!response.IsSuccessStatusCode)
            {
                return new(false, "", "", "", DateTime.MinValue, "サーバーが正常な応答を返しませんでした。");
            }

            var json = await response.Content.ReadAsStringAsync(cancellationToken).ConfigureAwait(false);
            // Case-insensitive names let "accessToken" or "ACCESSTOKEN" match as well.
            var node = JsonNode.Parse(json, new JsonNodeOptions { PropertyNameCaseInsensitive = true });
            // GetValue<string> throws if the value is not a JSON string, such as a number, and the
            // catch turns that into a failed record.
            var accessToken = node?["AccessToken"]?.GetValue<string>();
            var listVoicesEndPoint = node?["ListVoicesEndPoint"]?.GetValue<string>();
            var synthesizeEndPoint = node?["SynthesizeEndPoint"]?.GetValue<string>();
            // All three values are required, and a missing property or a JSON null counts as
            // failure.
            if (accessToken is null || listVoicesEndPoint is null || synthesizeEndPoint is null)
            {
                return new(false, "", "", "", DateTime.MinValue, "サーバーからの応答を正常に処理できませんでした。");
            }

            return new(true, accessToken, listVoicesEndPoint, synthesizeEndPoint, DateTime.Now, "OK");
        }
        catch (Exception ex)
        {
            return new(false, "", "", "", DateTime.MinValue, ex.Message);
        }
        finally
        {
            // When disposeResponse is true, the response is disposed on every path, including the
            // early returns.
            if (disposeResponse)
            {
                response.Dispose();
            }
        }
    }
}
