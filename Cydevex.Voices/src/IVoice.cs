using Cydevex.Extensions.Languages;

namespace Cydevex.Voices;

/// <summary>
/// 音声
/// </summary>
public interface IVoice
{
    /// <summary>
    /// 話者名
    /// </summary>
    string DisplayName { get; }

    /// <summary>
    /// Id
    /// </summary>
    string IdText { get; }

    /// <summary>
    /// 言語
    /// </summary>
    LanguageTag Language { get; }

    /// <summary>
    /// 表示用のエンジン名
    /// </summary>
    string DisplayEngineName { get; }

    /// <summary>
    /// エンジンの優先度
    /// </summary>
    int EnginePriority { get; }

    /// <summary>
    /// 内蔵エンジンかどうか
    /// </summary>
    bool IsEmbedded { get; }

    /// <summary>
    /// クラウドのエンジンかどうか
    /// </summary>
    bool IsCloud { get; }

    /// <summary>
    /// 表示された名前またはIDと一致するか
    /// </summary>
    /// <param name="nameOrId"></param>
    /// <returns></returns>
    bool Is(string nameOrId);
}

/// <summary>
/// TTS Idを持つことを明示
/// </summary>
public interface IVoiceId<out TId>
{
    /// <summary>
    /// Id
    /// </summary>
    TId Id { get; }
}
