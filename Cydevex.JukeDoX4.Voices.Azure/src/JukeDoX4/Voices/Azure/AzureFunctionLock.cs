/*
 * Exposes whether the Azure voice function can be used by tracking the FunctionVoiceAzure flag of
 * the current product grade as a read-only reactive boolean, which Available and Enabled both
 * return.
 */
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.Voices.Azure;
using System.Reactive.Linq;

namespace Cydevex.JukeDoX4.Voices.Azure;

/// <summary>
/// AzureFunctionを利用するための機能ブロック
/// </summary>
[Disposable]
public sealed partial class AzureFunctionLock
    : IAzureFunctionLock, IAvailability
{
    /// <summary>
    /// コンストラクタ
    /// </summary>
    /// <param name="gradeProvider"></param>
    public AzureFunctionLock(IProductGradeProvider<Grade> gradeProvider)
    {
        // The property is seeded with the grade's current flag, so subscribers get a value at
        // once. The Default mode drops repeated equal values, and the property is disposed with
        // the rest of _d.
        Available =
            gradeProvider.ProductGrade
                .Select(x => x. FunctionVoiceAzure)
                .ToReadOnlyReactivePropertySlim(gradeProvider.ProductGrade.Value.FunctionVoiceAzure, ReactivePropertyMode.Default)
                .AddTo(_d);
    }

    /// <inheritdoc/>
    public IReadOnlyReactiveProperty<bool> Available { get; }

    /// <summary>
    /// 有効状態。製品グレードで利用可能なときに有効
    /// </summary>
    public IReadOnlyReactiveProperty<bool> Enabled => Available;
}
