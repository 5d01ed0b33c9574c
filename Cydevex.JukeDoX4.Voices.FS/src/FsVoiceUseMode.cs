/*
 * Follows the product grade and exposes whether the FS voice function is enabled, both as a flag
 * and as a voice checker delegate. Grade changes flow from ProductGrade into IsSupported and from
 * there into Checker.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.FS.Auth;

namespace Cydevex.JukeDoX4.Voices.FS;

/// <summary>
/// 個人向け高品質日本語音声の機能のロック。製品グレードがサポートするときだけ、すべての音声を利用できる
/// </summary>
[Disposable("_d")]
public sealed partial class FsVoiceUseMode : IFsVoiceUseMode, IDisposable
{
    /// <summary>
    /// Holds both derived properties, so disposing the instance ends their grade subscriptions.
    /// </summary>
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = new();

    public FsVoiceUseMode(IProductGradeProvider<Grade> gradeProvider)
    {
        // Seeded with the current grade, so the engine sees the right mode from construction on.
        IsSupported = gradeProvider.ProductGrade.Select(x => x.FunctionVoiceFinespeech)
            .ToReadOnlyReactivePropertySlim(gradeProvider.ProductGrade.Value.FunctionVoiceFinespeech)
            .AddTo(_d);
        // Rebuilt whenever IsSupported changes, and seeded from its current value so that it is
        // never unset.
        Checker = IsSupported.Select(ToChecker)
            .ToReadOnlyReactivePropertySlim(ToChecker(IsSupported.Value))
            .AddTo(_d);

        // The delegate ignores the voice it is given, so all voices are enabled or disabled
        // together; with supported false, every voice is rejected.
        static FsVoiceChecker ToChecker(bool supported) => _ => supported;
    }

    public IReadOnlyReactiveProperty<bool> IsSupported { get; }

    public IReadOnlyReactiveProperty<FsVoiceChecker> Checker { get; }

    /// <summary>
    /// The same object as IsSupported, not a separate property.
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Available => IsSupported;
}
