using Cydevex.Extensions.Options;
using Cydevex.SourceGenerators.Options;
using Cydevex.Voices.HitVoice.Settings;

namespace Cydevex.JukeDoX4.Voices.HitVoice.Setting;

/// <summary>
/// 法人向け高品質日本語音声のエンジン設定を保持し、設定ファイルへ保存する
/// </summary>
[RecordObservableMember(typeof(HitVoiceV3EngineConfig), nameof(CurrentValue), "Internal")]
public sealed partial class HitVoiceV3EngineConfigOwner(JsonSettingRegistry settingRegistry) : OptionsOwner<HitVoiceV3EngineConfig>(settingRegistry);

/// <summary>
/// 法人向け超高品質日本語音声のエンジン設定を保持し、設定ファイルへ保存する
/// </summary>
[RecordObservableMember(typeof(HitVoiceV4EngineConfig), nameof(CurrentValue), "Internal")]
public sealed partial class HitVoiceV4EngineConfigOwner(JsonSettingRegistry settingRegistry) : OptionsOwner<HitVoiceV4EngineConfig>(settingRegistry);
