/*
 * Carries every value one standard synthesis request needs.
 */
namespace Cydevex.Voices.Azure.Cloud.Synthesize;

public sealed record SynthesizeParameter(
    string EndPoint,
    string Ssml,
    string AccessToken,
    string Format,
    string UserAgent
);
