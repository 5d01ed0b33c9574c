/*
 * Turns the product grade into a V4 voice use mode and an availability flag. Both are reactive
 * properties seeded from the grade at construction and released through _d.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.Voices.HitVoice.V4;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Voices.HitVoice;

/// <summary>
///     HitVoice4機能のロック
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class HitVoiceV4FunctionLock : IHitVoiceV4FunctionLock
{
    /// <summary>
    ///     コンストラクタ
    /// </summary>
    /// <param name="authentication"></param>
    public HitVoiceV4FunctionLock(IProductGradeProvider<Grade> authentication)
    {
        VoiceMode = authentication.ProductGrade.Select(Selector)
           .ToReadOnlyReactivePropertySlim(Selector(authentication.ProductGrade.Value))
           .AddTo(_d);

        // Only Use maps to true, so Available is true exactly when the V4 grade value is 2.
        Available = VoiceMode
           .Select(x => x == HitVoiceV4UseMode.Use)
           .ToReadOnlyReactivePropertySlim(VoiceMode.Value == HitVoiceV4UseMode.Use)
           .AddTo(_d);

        // Only an exact 2 enables V4. Unlike the V3 lock, a value of 10 gives Disable here, so
        // there is no restricted mode, and values such as 1 or 3 are disabled too.
        static HitVoiceV4UseMode Selector(Grade x)
        => x.FunctionVoiceHitvoiceV4 == 2 ? HitVoiceV4UseMode.Use : HitVoiceV4UseMode.Disable;
    }

    /// <summary>
    ///     機能の制限モード
    /// </summary>
    public IReadOnlyReactiveProperty<HitVoiceV4UseMode> VoiceMode { get; }

    /// <summary>
    ///     利用可能状態
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Available { get; }
}
