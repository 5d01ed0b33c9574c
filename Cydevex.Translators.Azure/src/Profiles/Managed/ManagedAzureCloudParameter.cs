/*
 * Immutable record pairing an endpoint with a user key; both must be set whenever an instance is
 * created.
 */
namespace Cydevex.Translators.Azure.Profiles.Managed;

public sealed record ManagedAzureCloudParameter
{
    public ManagedAzureCloudParameter() { }
    public required string EndPoint { get;init; }
    public required string UserKey { get;init; }
}
