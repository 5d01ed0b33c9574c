/*
 * Turns the product grade into a V3 voice use mode, and that mode into a yes/no availability. Both
 * are read-only reactive properties that hold a value from construction onward, and both
 * subscriptions are released through _d.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.Voices.HitVoice.V3;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Voices.HitVoice;

/// <summary>
///     VOICEROID3機能のロック
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed partial class HitVoiceV3FunctionLock : IHitVoiceV3FunctionLock
{
    /// <summary>
    ///     コンストラクタ
    /// </summary>
    /// <param name="authentication"></param>
    public HitVoiceV3FunctionLock(IProductGradeProvider<Grade> authentication)
    {
        // Selector is also applied to the current grade, so the initial mode reflects the grade at
        // construction rather than an enum default.
        VoiceMode = authentication.ProductGrade.Select(Selector)
           .ToReadOnlyReactivePropertySlim(Selector(authentication.ProductGrade.Value))
           .AddTo(_d);

        // Restricted use still counts as available. A grade value of 10 gives Restrict and true, 2
        // gives Use and true, and 0 gives Disable and false.
        Available = VoiceMode
           .Select(x => x == HitVoiceV3UseMode.Use || x == HitVoiceV3UseMode.Restrict)
           .ToReadOnlyReactivePropertySlim(VoiceMode.Value == HitVoiceV3UseMode.Use || VoiceMode.Value == HitVoiceV3UseMode.Restrict)
           .AddTo(_d);

        static HitVoiceV3UseMode Selector(Grade x)
        => x.FunctionVoiceHitvoiceV3 switch
        {
            2 => HitVoiceV3UseMode.Use
          , 10 => HitVoiceV3UseMode.Restrict
          , _ => HitVoiceV3UseMode.Disable
        };
    }

    /// <summary>
    ///     機能の制限モード
    /// </summary>
    public IReadOnlyReactiveProperty<HitVoiceV3UseMode> VoiceMode { get; }

    /// <summary>
    ///     利用可能状態
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Available { get; }
}
