using Reactive.Bindings;
using Cydevex.Extensions.Modularity;

namespace Cydevex.Voices.FS.Auth;

/// <summary>
/// 製品グレードによる個人向け高品質日本語音声の利用可否
/// </summary>
public interface IFsVoiceUseMode : IAvailability
{
    /// <summary>
    /// 製品グレードがこの音声をサポートしているか
    /// </summary>
    IReadOnlyReactiveProperty<bool> IsSupported { get; }

    /// <summary>
    /// 利用できる音声の判定
    /// </summary>
    IReadOnlyReactiveProperty<FsVoiceChecker> Checker { get; }
}
