/*
 * Holds a required endpoint and subscription key; ToString prints only the endpoint, never the
 * key.
 */
namespace Cydevex.Translators.Azure.Auth;

public sealed record AuthorizationTokenParameters
{
    public required string EndPoint { get; init; }
    public required string SubscriptionKey { get; init; }

    public override string ToString() => "EndPoint: " + EndPoint;
}
