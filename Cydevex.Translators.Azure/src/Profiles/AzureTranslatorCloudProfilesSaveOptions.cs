/*
 * Bundles where and how a profile collection is stored: the JsonSettingRegistry to go through, the
 * key naming the root JSON entry, and the serializer options. The two-argument constructor uses
 * shared defaults. These write indented output, accept trailing commas, skip read-only properties
 * and fields, store enums by name, and add "$type"-based profile polymorphism. All three values
 * are fixed at construction.
 */
using Cydevex.Extensions.Options;

using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace Cydevex.Translators.Azure.Profiles;

/// <summary>
/// Azureクラウドプロファイルコレクションのファイル保存オプション
/// </summary>
/// <remarks>
/// 保存フォーマットは<c>JSON</c>内の配列となり、Keyはルートオブジェクト名に当たります。
/// また、オプションは変更不可で作成時に指定する必要があります。
/// </remarks>
public sealed class AzureTranslatorCloudProfilesSaveOptions
{
    #region フィールド
    /// <summary>
    /// JSONシリアライズ時の既定オプション
    /// </summary>
    private static readonly JsonSerializerOptions DefaultJsonSerializerOptions = new()
    {
        WriteIndented = true,
        AllowTrailingCommas = true,
        IncludeFields = false,
        DefaultIgnoreCondition = JsonIgnoreCondition.Never,
        IgnoreReadOnlyProperties = true,
        IgnoreReadOnlyFields = true,
        Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
        Converters = { new JsonStringEnumConverter() },
        TypeInfoResolver = new AzureTranslatorCloudProfileTypeResolver()
    };
    #endregion

    /// <summary>
    /// コンストラクタ
    /// </summary>  
    /// <param name="jsonSettingRegistry">JSON保存レジストリ</param>
    /// <param name="key">キー</param>
    /// <param name="jsonSerializerOptions">JSONシリアライズ時のオプション</param>
    public AzureTranslatorCloudProfilesSaveOptions(JsonSettingRegistry jsonSettingRegistry,
                                                   string key,
                                                   JsonSerializerOptions jsonSerializerOptions)
    {
        // No null checks are made, so a null registry or key is stored as given and fails only
        // where it is later used.
        JsonSettingRegistry = jsonSettingRegistry;
        Key = key;
        // A caller-supplied options object replaces the defaults entirely rather than merging with
        // them, so enum naming and the profile type resolver come only from it.
        JsonSerializerOptions = jsonSerializerOptions;
    }

    /// <summary>
    /// コンストラクタ
    /// </summary>  
    /// <param name="jsonSettingRegistry">JSON保存レジストリ</param>
    /// <param name="key">キー</param>
    public AzureTranslatorCloudProfilesSaveOptions(JsonSettingRegistry jsonSettingRegistry, string key) : this(jsonSettingRegistry, key, DefaultJsonSerializerOptions) { }

    /// <summary>
    /// JSON保存レジストリ
    /// </summary>
    public JsonSettingRegistry JsonSettingRegistry { get; }

    /// <summary>
    /// キー
    /// </summary>
    public string Key { get; }

    /// <summary>
    /// JSONシリアライズ時のオプション
    /// </summary>
    public JsonSerializerOptions JsonSerializerOptions { get; }
}
