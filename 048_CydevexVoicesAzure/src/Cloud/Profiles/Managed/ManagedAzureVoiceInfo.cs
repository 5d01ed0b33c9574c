using System.Net.Mime;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Voices.Azure.Cloud.Profiles.Managed;

/// <summary>
/// Callers read the token and endpoints only when Succeed is true; otherwise Message carries the
/// reason.
/// </summary>
public sealed record ManagedAzureVoiceInfo(
    bool Succeed,
    string AccessToken,
    string ListVoicesEndPoint,
    string SynthesizeendPoint,
    DateTime Created,
    string Message)
{
}
