/*
 * Data context for the authentication information page. It wraps each validated entry of the
 * authenticator in an AuthDataViewModel and keeps the list's selection in sync with the
 * authenticator's Selected value in both directions. It passes the description and product grade
 * through unchanged and derives the enabled function list from the grade. The converted list and
 * the subscriptions are added to _d, so disposing the view model releases them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Authentication;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.WPF.Collection;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Authentication;
using Cydevex.JukeDoX4.Authentication.Types;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Auth.Information;

/// <summary>
///     認証情報一覧のデータコンテキスト
/// </summary>
[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class AuthenticationInfoControlViewModel : IHeaderItemAware
{
    /// <inheritdoc />
    public string Header { get; } = "有効化機能一覧";

    /// <summary>
    ///     新しいインスタンスを生成する
    /// </summary>
    /// <param name="authenticator">認証クラス</param>
    /// <param name="modules">モジュール一覧</param>
    public AuthenticationInfoControlViewModel(Authenticator authenticator,
        IReadOnlyList<IStaticModule> modules)
    {
        // This must be assigned before Selected, because Selected's conversion searches this list
        // as soon as it is created.
        ValidatedData = authenticator.Validated.ToConverted(x => new AuthDataViewModel(x), true).AddTo(_d)
            .MakeSafeBindable();
        // Converting to the view: finds the wrapper whose AuthenticationData is the same reference
        // as the authenticator's value, and gives null if there is none. Converting back: turns a
        // null selection into null rather than throwing.
        Selected = authenticator.Selected.ToReactivePropertySlimAsSynchronized(x => x.Value,
            data => ValidatedData.FirstOrDefault(model => model.AuthenticationData == data), model => model?.AuthenticationData).AddTo(_d);

        Modules = modules;
        ValidationDescription = authenticator.ValidatedDescription;

        Grade = authenticator.ProductGrade;
        // The seed value Grade.Value.Functions fills the list before Grade changes, so Grade.Value
        // must not be null when this runs.
        Functions = Grade.Select(x => x.Functions).ToReadOnlyReactivePropertySlim(Grade.Value.Functions).AddTo(_d);
    }

    /// <summary>
    ///     認証情報一覧を取得する
    /// </summary>
    public IReadonlyObservableList<AuthDataViewModel> ValidatedData { get; }

    /// <summary>
    ///     選択済みの認証情報を取得する
    /// </summary>
    public ReactivePropertySlim<AuthDataViewModel> Selected { get; }

    /// <summary>
    ///     現在の状態を説明する文字列を取得する
    /// </summary>
    public IReadOnlyReactiveProperty<string> ValidationDescription { get; }

    /// <summary>
    ///     製品グレードを取得する
    /// </summary>
    public IReadOnlyReactiveProperty<Grade> Grade { get; }

    /// <summary>
    ///     有効化している機能一覧を取得する
    /// </summary>
    public IReadOnlyReactiveProperty<IReadOnlyList<IFunction>> Functions { get; }

    /// <summary>
    ///     モジュール一覧を取得する
    /// </summary>
    public IReadOnlyList<IStaticModule> Modules { get; }
}
