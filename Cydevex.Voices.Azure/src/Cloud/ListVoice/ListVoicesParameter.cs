/*
 * Carries the endpoint URL and access token for one list-voices request.
 */
namespace Cydevex.Voices.Azure.Cloud.ListVoice;

public sealed record ListVoicesParameter(string EndPoint, string AccessToken)
{
}
