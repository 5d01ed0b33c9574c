using Cydevex.Extensions.Languages;
using Cydevex.Voices.Azure.Setting;

namespace Cydevex.Voices.Azure.Voice;

/// <summary>
/// Azure クラウド音声読み上げの声
/// </summary>
public sealed record AzureVoice : IVoice, IVoiceId<string>
{
    public const string Engine = "Azureクラウド音声";

    /// <summary>
    /// インスタンス化
    /// </summary>
    /// <param name="azureVoiceValue"></param>
    internal AzureVoice(AzureVoiceValue azureVoiceValue)
    {
        _azureVoiceValue = azureVoiceValue;
        // The locale is parsed once here, so each read of Language returns the stored tag without
        // parsing it again.
        _language = LanguageTag.Parse(azureVoiceValue.Locale);
    }

    /// <summary>
    /// <see cref="AzureVoiceValue"/>
    /// </summary>
    public AzureVoiceValue AzureVoiceValue => _azureVoiceValue;
    readonly AzureVoiceValue _azureVoiceValue;

    /// <summary>
    /// 表示名
    /// </summary>
    public string DisplayName => $"{AzureVoiceValue.DisplayName}-{Language}-{AzureVoiceValue.Gender}-{AzureVoiceValue.VoiceType}";

    /// <summary>
    /// 言語
    /// </summary>
    public LanguageTag Language => _language;
    readonly LanguageTag _language;

    /// <summary>
    /// 表示エンジン名
    /// </summary>
    public string DisplayEngineName => Engine;

    /// <inheritdoc/>
    public string IdText => Id;

    /// <summary>
    /// エンジン優先度
    /// </summary>
    public int EnginePriority => _enginePriority;
    /// <summary>
    /// Every Azure voice reports the same engine priority of 1000.
    /// </summary>
    readonly int _enginePriority = 1_000;

    /// <summary>
    /// 組み込みである
    /// </summary>
    public bool IsEmbedded => _isEmbedded;
    readonly bool _isEmbedded = false;

    /// <summary>
    /// クラウド
    /// </summary>
    public bool IsCloud => _isCloud;
    readonly bool _isCloud = true;

    /// <summary>
    /// 問い合わせ
    /// </summary>
    /// <param name="nameOrId">表示名やIDなどのいずれか</param>
    /// <returns></returns>
    public bool Is(string nameOrId)
    {
        // Matches the service name (also the Id), the service display name or the composed
        // DisplayName, case-sensitively. A null argument throws NullReferenceException.
        if (nameOrId.Equals(AzureVoiceValue.Name))
            return true;

        if (nameOrId.Equals(AzureVoiceValue.DisplayName))
            return true;

        if (nameOrId.Equals(DisplayName))
            return true;

        return false;
    }

    /// <inheritdoc/>
    public string Id => AzureVoiceValue.Name;
}
