using Cydevex.Extensions.Options;
using Cydevex.Translators.Azure.Settings;

namespace Cydevex.JukeDoX4.Translation.Azure.Setting;

/// <summary>
/// Azure翻訳設定を保持し、設定ファイルへ保存する
/// </summary>
public sealed class AzureTranslatorSettingOwner(JsonSettingRegistry settingRegistry) : OptionsOwner<AzureTranslatorSetting>(settingRegistry);
