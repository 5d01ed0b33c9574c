/*
 * Implements a translator profile that gets its access token and service endpoints from a managed
 * endpoint instead of using its own key. Each language or translate request first posts the
 * configured user key to EndPoint, then calls the shared low-level HttpClient with the returned
 * values. No token is cached, so each request repeats that lookup. Failures come back as results
 * with a false success flag and a message instead of being thrown.
 */
using System.Net.Http.Json;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;
using ZLogger;

namespace Cydevex.Translators.Azure.Profiles.Managed;

/// <summary>
/// Azure翻訳サービスのクラウドプロファイルクラスです。
/// </summary>
[Logging("StaticLogger", "_logger")]
public sealed partial class ManagedAzureTranslatorCloudProfile : IAzureTranslatorCloudProfile {
  /// <inheritdoc />
  [JsonInclude]
  public required string EndPoint { get; init; }

  /// <inheritdoc />
  [JsonInclude]
  public required string UserKey { get; init; }

  /// <inheritdoc />
  [JsonInclude]
  public required string Name { get; init; }

  /// <summary>
  /// Created anew for every instance, including each one deserialized from JSON. The field name
  /// must stay matched to the Logging attribute on the class.
  /// </summary>
  [IgnoreDataMember]
  private readonly Microsoft.Extensions.Logging.ILogger<ManagedAzureTranslatorCloudProfile> _logger = LogManager.CreateLogger<ManagedAzureTranslatorCloudProfile>();

  /// <summary>
  /// Shared by all instances, with the bare class name as its category. Renaming it also requires
  /// changing the Logging attribute.
  /// </summary>
  [IgnoreDataMember]
  private static readonly Microsoft.Extensions.Logging.ILogger StaticLogger = LogManager.CreateLogger(nameof(ManagedAzureTranslatorCloudProfile));

  /// <inheritdoc />
  public ValueTask<AzureAvailability> GetAvailability(CancellationToken cancellationToken = default)
    => this.CheckAvailabilityAsync(cancellationToken);

  /// <inheritdoc />
  public async ValueTask<LanguageResult> LanguageAsync(CancellationToken cancellationToken = default) {
    var info = await GetManagedInfo(cancellationToken);
    // Returns early with the lookup's message, so no translator request is sent without a token
    // and endpoints.
    if (!info.Succeed) {
      return new LanguageResult(false, null, info.Message);
    }
    try {
      // Only the language endpoint from the lookup is used here, and no access token is set on
      // these parameters.
      var parameter = new LanguageParameters { EndPoint = info.LanguageEndPoint, Scope = "translation" };
      var response = await LowLevelAzureTranslatorClient.HttpClient.LanguagesAsync(parameter, cancellationToken);
      return await LanguageResult.ParseAsync(response, true, cancellationToken);
    }
    catch (Exception ex) {
      // Network, parsing and cancellation exceptions all end as an unsuccessful result here.
      return new LanguageResult(false, null, ex.Message);
    }
  }

  /// <inheritdoc />
  public async ValueTask<TranslateResult> TranslateAsync(string source, string? from, string to, CancellationToken cancellationToken = default) {
    // The managed info is fetched again on every translation, which adds one round trip to
    // EndPoint per call.
    var info = await GetManagedInfo(cancellationToken);
    if (!info.Succeed) {
      return new TranslateResult(false, null, info.Message);
    }
    try {
      // The single source string is wrapped in a one-element array to build the request body.
      var parameter = new TranslateParameters {
        Json = TranslateSource.ToJson([source]),
        EndPoint = info.TranslateEndPoint,
        AccessToken = info.AccessToken,
        To = to,
        From = from,
        TextType = "html",
      };
      var response = await LowLevelAzureTranslatorClient.HttpClient.TranslateAsync(parameter, null, null, cancellationToken);
      return await TranslateResult.ParseAsync(response, true, cancellationToken);
    }
    catch (Exception ex) {
      return new TranslateResult(false, null, ex.Message);
    }
  }

  /// <summary>
  /// Posts the user key as {"UserKey": …} and reads AccessToken, TranslateEndPoint and
  /// LanguageEndPoint from the JSON answer. Failures come back as Succeed false.
  /// </summary>
  public async Task<ManagedAzureTranslatorInfo> GetManagedInfo(CancellationToken cancellationToken) {
    var parameter = new ManagedAzureCloudParameter { EndPoint = EndPoint, UserKey = UserKey };
    try {
      // The null-conditional call skips logging when OnTrace yields null, and only the endpoint is
      // logged, never the user key.
      _logger.OnTrace()?.ZLogTrace($"Request managed info. EndPoint: {parameter.EndPoint}");
      // The response is disposed only when the method ends, after its body has been read.
      using var response = await LowLevelAzureTranslatorClient.HttpClient.PostAsJsonAsync(parameter.EndPoint, new { parameter.UserKey }, cancellationToken);
      if (!response.IsSuccessStatusCode) {
        // Failure results use empty strings and DateTime.MinValue, so callers never get null
        // fields.
        return new ManagedAzureTranslatorInfo(false, "", "", "", DateTime.MinValue, "サーバーが正常な応答を返しませんでした。");
      }
      // The whole body is read as a string before parsing, and invalid JSON throws into the catch
      // below.
      using var json = JsonDocument.Parse(await response.Content.ReadAsStringAsync(cancellationToken));
      var root = json.RootElement;
      // GetProperty throws when a key is missing, which also ends in a failed result, while a JSON
      // null value becomes an empty string.
      return new ManagedAzureTranslatorInfo(true,
        root.GetProperty(nameof(ManagedAzureTranslatorInfo.AccessToken)).GetString() ?? "",
        root.GetProperty(nameof(ManagedAzureTranslatorInfo.TranslateEndPoint)).GetString() ?? "",
        root.GetProperty(nameof(ManagedAzureTranslatorInfo.LanguageEndPoint)).GetString() ?? "",
        DateTime.Now,
        "OK");
    }
    catch (Exception ex) {
      return new ManagedAzureTranslatorInfo(false, "", "", "", DateTime.MinValue, ex.Message);
    }
  }
}
