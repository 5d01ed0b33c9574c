/*
 * Immutable positional record bundling a success flag, access token, two endpoints, creation time
 * and message.
 */
namespace Cydevex.Translators.Azure.Profiles.Managed;

public sealed record ManagedAzureTranslatorInfo(bool Succeed, string AccessToken, string TranslateEndPoint, string LanguageEndPoint, DateTime Created, string Message);
