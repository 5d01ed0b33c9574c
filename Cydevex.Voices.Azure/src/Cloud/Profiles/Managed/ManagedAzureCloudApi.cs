using System.Net.Http.Json;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Voices.Azure.Cloud.Synthesize;
using ZLogger;

namespace Cydevex.Voices.Azure.Cloud.Profiles.Managed;

[Logging]
public static partial class ManagedAzureCloudApi
{
    /// <summary>
    /// Posts the user key as JSON to the managed endpoint. The status code is not checked here, and
    /// the response is left for the caller to parse.
    /// </summary>
    public static async Task<HttpResponseMessage> GetManagedInfoAsync(this HttpClient httpClient, ManagedAzureCloudParameter parameter, CancellationToken cancellationToken)
    {
        StaticLogger.OnTrace()?.ZLogTrace($"Request AccessToken. EndPoint: " + parameter.EndPoint);
        using var request = new HttpRequestMessage(HttpMethod.Post, parameter.EndPoint);
        request.Content = JsonContent.Create(new { parameter.UserKey });
        return await httpClient.SendAsync(request, cancellationToken)
            .ConfigureAwait(false);
    }
}
