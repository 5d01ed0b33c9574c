using System.Collections.Generic;
using Reactive.Bindings;
using Cydevex.Extensions.Languages;

namespace Cydevex.Voices;

/// <summary>
/// ボイス/音素一覧の問い合わせをする機能
/// </summary>
public interface IVoiceProvider
{
    /// <summary>
    /// ボイスの一覧を要求します。
    /// </summary>
    IReadOnlyReactiveProperty<IReadOnlyList<IVoice>> Voices { get; }

    /// <summary>
    /// 読み上げ候補の言語を取得
    /// </summary>
    IReadOnlyReactiveProperty<IReadOnlyList<LanguageTag>> Languages { get; }
}
