using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Modularity;
using Cydevex.Voices.HitVoice.V3;
using Cydevex.Voices.HitVoice.V4;
using System;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Voices.HitVoice;
/// <summary>
///     HitVoiceモジュールの利用可能判定
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class HitVoiceAvailability : IAvailability, IDisposable
{
    /// <summary>
    ///     コンストラクタ
    /// </summary>
    /// <param name="v4"></param>
    /// <param name="v3"></param>
    public HitVoiceAvailability(
        IHitVoiceV4FunctionLock v4,
        IHitVoiceV3FunctionLock v3
    )
    {
        // Available is true when either V4 or V3 is available. The initial value is read from both
        // current values, so it is correct before any change arrives.
        Available = v4.Available.CombineLatest(v3.Available, (v4A, v3A) => v4A || v3A).ToReadOnlyReactivePropertySlim(v4.Available.Value || v3.Available.Value).AddTo(_d);
    }

    /// <summary>
    ///     HitVoiceの使用判定
    /// </summary>
    /// <remarks>
    ///     <see langword="true"/> のとき、利用可能。<br/>
    ///     <see langword="false"/> のとき、利用不可。<br/>
    /// </remarks>
    public IReadOnlyReactiveProperty<bool> Available { get; }
}
