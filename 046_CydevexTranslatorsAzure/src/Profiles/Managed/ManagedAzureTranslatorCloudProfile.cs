using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;
using Cydevex.Translators.Azure.Language;
using Cydevex.Translators.Azure.Translation;
using Cydevex.Translators.Profiles;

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
}
