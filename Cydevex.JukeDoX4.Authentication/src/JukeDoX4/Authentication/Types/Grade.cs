/*
 * Defines a license grade as an immutable record of feature permissions, plus descriptive and
 * audit fields, that can travel as MessagePack (integer keys 0 to 18) or as JSON (snake_case
 * names, written even when default). Two fixed presets, Free and Debug, are kept out of both
 * serializers. Callers read individual flags directly, or use Functions for a display list that
 * GetFunctions builds from the current property values. CanCreate and CanEdit check a grade before
 * it is saved, and ToString prints the record's members inside a "Grade { ... }" wrapper.
 */
using System.Text.Json.Serialization;
using Cydevex.Extensions.Authentication;

namespace Cydevex.JukeDoX4.Authentication.Types;

/// <summary>
/// グレード(契約等級)を表す型です。
/// </summary>
[MessagePack.MessagePackObject]
public sealed record Grade : IProductGrade {
    /// <summary>
    /// フリー版グレードのオブジェクトです。
    /// </summary>
    [MessagePack.IgnoreMember]
    [JsonIgnore]
    public static Grade Free { get; } = new() {
        Id = -1,
        UuidHex = "",
        Name = "フリー版",
        FunctionTag = false,
        FunctionPlayback = true,
        FunctionRecording = false,
        FunctionExportDaisy = false,
        FunctionVoiceSapi = true,
        FunctionVoiceWinrt = true,
        FunctionVoiceAzure = false,
        FunctionVoiceFinespeech = false,
        FunctionVoiceHitvoiceV3 = 0,
        FunctionVoiceHitvoiceV4 = 0,
        FunctionTranslationAzure = false,
    };

    /// <summary>
    /// デバッグ用グレードのオブジェクトです。
    /// </summary>
    [MessagePack.IgnoreMember]
    [JsonIgnore]
    public static Grade Debug { get; } = new() {
        Id = -1,
        UuidHex = "",
        Name = "社内テスト版",
        FunctionTag = true,
        FunctionPlayback = true,
        FunctionRecording = true,
        FunctionExportDaisy = true,
        FunctionVoiceSapi = true,
        FunctionVoiceWinrt = true,
        FunctionVoiceAzure = true,
        FunctionVoiceFinespeech = true,
        FunctionVoiceHitvoiceV3 = 10,
        FunctionVoiceHitvoiceV4 = 2,
        FunctionTranslationAzure = true,
    };

    /// <summary>
    /// データベース上でこのオブジェクトを一意に識別するID番号を取得または設定します。
    /// </summary>
    [MessagePack.Key(0)]
    [JsonPropertyName("id")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public int Id { get; init; } = -1;
    /// <summary>
    /// データベース上でこのオブジェクトを一意に識別するID番号をUUID16進数表記で取得または設定します。
    /// </summary>
    [MessagePack.Key(1)]
    [JsonPropertyName("uuid_hex")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string UuidHex { get; init; } = "";

    /// <summary>
    /// グレードの名称を取得または設定します。
    /// </summary>
    [MessagePack.Key(2)]
    [JsonPropertyName("name")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Name { get; init; } = "";

    /// <summary>
    /// タグ編集機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(3)]
    [JsonPropertyName("function_tag")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionTag { get; init; }
    /// <summary>
    /// 読み上げ機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(4)]
    [JsonPropertyName("function_playback")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionPlayback { get; init; } = true;
    /// <summary>
    /// 録音機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(5)]
    [JsonPropertyName("function_recording")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionRecording { get; init; }
    /// <summary>
    /// DAISYファイル出力機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(6)]
    [JsonPropertyName("function_export_daisy")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionExportDaisy { get; init; }
    /// <summary>
    /// SAPI音声再生機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(7)]
    [JsonPropertyName("function_voice_sapi")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionVoiceSapi { get; init; }
    /// <summary>
    /// WinRT音声再生機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(8)]
    [JsonPropertyName("function_voice_winrt")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionVoiceWinrt { get; init; }
    /// <summary>
    /// Azure音声再生機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(9)]
    [JsonPropertyName("function_voice_azure")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionVoiceAzure { get; init; }
    /// <summary>
    /// FineSPEECH音声再生機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(10)]
    [JsonPropertyName("function_voice_finespeech")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionVoiceFinespeech { get; init; }
    /// <summary>
    /// HitVoice ver.3.*音声再生機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(11)]
    [JsonPropertyName("function_voice_hitvoice_v3")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public int FunctionVoiceHitvoiceV3 { get; init; }
    /// <summary>
    /// HitVoice ver.4.*音声再生機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(12)]
    [JsonPropertyName("function_voice_hitvoice_v4")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public int FunctionVoiceHitvoiceV4 { get; init; }
    /// <summary>
    /// Azure翻訳機能の利用可否(この機能がサポートされている製品が前提)を取得または設定します。
    /// </summary>
    [MessagePack.Key(13)]
    [JsonPropertyName("function_translation_azure")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool FunctionTranslationAzure { get; init; }
    /// <summary>
    /// 通行証文字列の生成の許可を取得または設定します。
    /// </summary>
    [MessagePack.Key(14)]
    [JsonPropertyName("generate_serial_code")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool GenerateSerialCode { get; init; }
    /// <summary>
    /// 備考を取得または設定します。
    /// </summary>
    [MessagePack.Key(15)]
    [JsonPropertyName("memo")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Memo { get; init; } = "";

    /// <summary>
    /// アクセスの無効化の有無を取得または設定します。
    /// </summary>
    [MessagePack.Key(16)]
    [JsonPropertyName("is_disabled")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public bool IsDisabled { get; init; }
    /// <summary>
    /// 作成日時をISO8601形式で取得または設定します。
    /// </summary>
    [MessagePack.Key(17)]
    [JsonPropertyName("created_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Created { get; init; } = "";
    /// <summary>
    /// 最終更新日時をISO8601形式で取得または設定します。
    /// </summary>
    [MessagePack.Key(18)]
    [JsonPropertyName("updated_at")]
    [JsonIgnore(Condition = JsonIgnoreCondition.Never)]
    public string Updated { get; init; } = "";

    /// <summary>
    /// アクセスの無効化の状態をメッセージ形式で取得します。
    /// </summary>
    [MessagePack.IgnoreMember]
    [JsonIgnore]
    public string IsDisabledMessage => IsDisabled ? "無効" : "有効";
    /// <summary>
    /// 対応する機能一覧を取得します。
    /// </summary>
    [MessagePack.IgnoreMember]
    [JsonIgnore]
    public IReadOnlyList<IFunction> Functions {
        // Each read runs GetFunctions again and copies its entries into a new read-only list, so
        // callers get a separate list every time; because every property is init-only, the entries
        // match the values fixed at construction.
        get => GetFunctions().ToList().AsReadOnly();
    }

    /// <summary>
    /// Explicit IProductGrade member that maps a null Name to an empty string, so code working
    /// through the interface never receives null even if deserialization left Name null.
    /// </summary>
    [MessagePack.IgnoreMember]
    [JsonIgnore]
    string IProductGrade.Name => Name ?? "";

    /// <summary>
    /// 新規に作成する場合の初期値となるコンストラクタです。
    /// </summary>
    public Grade() { }

    /// <summary>
    /// 新規作成可能か確認します。
    /// </summary>
    public bool CanCreate() {
        // The null-conditional gives a null int when Name is null, and comparing null with 0
        // yields false, so both a null and an empty Name are rejected; Free and Debug pass because
        // their names are non-empty.
        return Name?.Length > 0;
    }
    /// <summary>
    /// 変更可能か確認します。
    /// </summary>
    public bool CanEdit() {
        // A stored grade must carry a 32-character hex UUID (the dashless form) as well as a name;
        // Free and Debug have an empty UuidHex, so CanEdit returns false for both even though
        // CanCreate returns true.
        return UuidHex?.Length == 32
            && Name?.Length > 0;
    }

    /// <summary>
    /// 文字列形式に変換します。
    /// </summary>
    public override string ToString() {
        // Rebuilds the record's default text form by hand so the type name and brace layout stay
        // fixed while PrintMembers supplies the "Name = value" pairs.
        var builder = new System.Text.StringBuilder();
        _ = builder.Append(nameof(Grade));
        _ = builder.Append(" { ");
        // PrintMembers returns true only when it appended at least one member, and only then is
        // the space before the closing brace added; this gives "Grade { Id = -1, ... }" rather
        // than "Grade { }" with a stray space.
        if (PrintMembers(builder)) {
            _ = builder.Append(' ');
        }
        _ = builder.Append('}');
        return builder.ToString();
    }

    /// <summary>
    /// Lazily yields eleven entries, one per feature, each pairing the property name, a Japanese
    /// display label and the current value; GenerateSerialCode, Memo and the audit fields are not
    /// part of the list.
    /// </summary>
    private IEnumerable<IFunction> GetFunctions() {
        yield return new Function(nameof(FunctionTag), "タグ", FunctionTag);
        yield return new Function(nameof(FunctionPlayback), "再生", FunctionPlayback);
        yield return new Function(nameof(FunctionRecording), "録音", FunctionRecording);
        yield return new Function(nameof(FunctionExportDaisy), "DAISY出力", FunctionExportDaisy);
        yield return new Function(nameof(FunctionVoiceSapi), "SAPI音声", FunctionVoiceSapi);
        yield return new Function(nameof(FunctionVoiceWinrt), "WinRT音声", FunctionVoiceWinrt);
        yield return new Function(nameof(FunctionVoiceAzure), "Azureクラウド音声", FunctionVoiceAzure);
        yield return new Function(nameof(FunctionVoiceFinespeech), "個人向け高品質日本語音声", FunctionVoiceFinespeech);
        // The HitVoice entries carry an int language count rather than a flag, and the lambda
        // turns that count into display text: 0 becomes "非対応" and any other value v becomes
        // "v言語対応", so Debug's value of 2 shows as "2言語対応". The ver.4 entry is yielded before
        // ver.3, which is the reverse of the property declaration order.
        yield return new Function<int>(nameof(FunctionVoiceHitvoiceV4), "法人向け超高品質日本語音声", FunctionVoiceHitvoiceV4, v => v == 0 ? "非対応" : $"{v}言語対応");
        // Same formatting as the ver.4 entry: Free's 0 shows as "非対応", while Debug's 10 shows as
        // "10言語対応".
        yield return new Function<int>(nameof(FunctionVoiceHitvoiceV3), "法人向け高品質日本語音声", FunctionVoiceHitvoiceV3, v => v == 0 ? "非対応" : $"{v}言語対応");
        yield return new Function(nameof(FunctionTranslationAzure), "Azureクラウド翻訳", FunctionTranslationAzure);
    }
}
