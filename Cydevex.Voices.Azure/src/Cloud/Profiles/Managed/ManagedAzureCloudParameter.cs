/*
 * Holds the managed endpoint and the user key posted to it.
 */
namespace Cydevex.Voices.Azure.Cloud.Profiles.Managed;

public sealed record ManagedAzureCloudParameter
{
    public required string EndPoint { get; init; }
    public required string UserKey { get; init; }
}
