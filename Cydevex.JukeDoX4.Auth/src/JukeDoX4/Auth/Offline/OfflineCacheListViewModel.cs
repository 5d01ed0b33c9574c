/*
 * Data context for the list of cached offline activation results. It mirrors the authenticator's
 * internal cache collection as OfflineCacheViewModel items, so items added to or removed from the
 * cache show up in the view.
 */
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.WPF.Collection;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Authentication.Offline;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Auth.Offline;

/// <summary>
///    一度でもオフラインアクティベーションした時の簡易情報一覧のデータコンテキスト
/// </summary>
[Disposable("_d")]
internal sealed partial class OfflineCacheListViewModel : IHeaderItemAware
{
    /// <inheritdoc />
    public string Header { get; } = "オフライン認証結果一覧";

    /// <summary>
    ///     新しいインスタンスを生成する
    /// </summary>
    /// <param name="offlineAuthenticator">オフライン認証クラス</param>
    public OfflineCacheListViewModel(OfflineAuthenticator offlineAuthenticator)
    {
        // Each wrapper also gets the authenticator, so its Remove command can delete its entry
        // from this same collection.
        CacheViewModels = offlineAuthenticator.InternalCached
            .ToConverted(
                x => new OfflineCacheViewModel(x, offlineAuthenticator), true)
            .AddTo(_d)
            .MakeSafeBindable();
    }

    /// <summary>
    ///     簡易情報のコレクションを取得する
    /// </summary>
    public IReadonlyObservableList<OfflineCacheViewModel> CacheViewModels { get; }
}
