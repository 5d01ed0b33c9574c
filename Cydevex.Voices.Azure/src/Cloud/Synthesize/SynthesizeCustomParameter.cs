/*
 * Immutable inputs for SynthesizeSsmlCustomAsync; DeploymentId travels as a query parameter, the
 * rest as headers or body.
 */
namespace Cydevex.Voices.Azure.Cloud.Synthesize;

public sealed record SynthesizeCustomParameter(
    string EndPoint,
    string Ssml,
    string AccessToken,
    string Format,
    string UserAgent,
    string DeploymentId);
