/*
 * View model for one cached offline activation result. It shows a one-line text with the grade and
 * expiry date, and offers a Remove command that stays enabled only while the entry is still in the
 * authenticator's cache.
 */
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.JukeDoX4.Authentication.Offline;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Auth.Offline;

/// <summary>
///    一度でもオフラインアクティベーションした時の簡易情報のデータコンテキスト
/// </summary>
[Disposable("_d")]
public sealed partial class OfflineCacheViewModel
{
    /// <summary>
    ///     新しいインスタンスを生成する
    /// </summary>
    /// <param name="cached">オフライン認証結果を元に作ったキャッシュ</param>
    /// <param name="authenticator">オフライン認証クラス</param>
    public OfflineCacheViewModel(OfflineCachedAuthenticationData cached, OfflineAuthenticator authenticator)
    {
        Cached = cached;
        Authenticator = authenticator;

        // Contains is checked again on every change to the collection, and StartWith seeds the
        // current state, so the command's enabled state is correct before the first change.
        Remove = Observable.Select(authenticator.InternalCached.ToCollectionChanged<OfflineCachedAuthenticationData>(), _ => authenticator.InternalCached.Contains(cached))
            .StartWith(authenticator.InternalCached.Contains(cached)).ToReactiveCommand()
            .WithSubscribe(
                () =>
                {
                    TryRemoveCache();
                })
            .AddTo(_d);

        // A null grade prints as empty text. The expiry is converted to local time and printed as
        // a date only.
        Display = $"製品グレード{cached.Response.License.Grade?.Name} 有効期限{cached.Response.License.Expiration.LocalDateTime:yyyy/MM/dd}まで";
    }

    /// <summary>
    ///    オフライン認証結果を元に作ったキャッシュを取得する
    /// </summary>
    public OfflineCachedAuthenticationData Cached { get; }

    /// <summary>
    ///    オフライン認証クラスのインスタンスを取得する
    /// </summary>
    public OfflineAuthenticator Authenticator { get; }

    /// <summary>
    ///    画面表示用の文字列を取得する
    /// </summary>
    public string Display { get; }

    /// <summary>
    ///    キャッシュを削除するコマンドを取得する
    /// </summary>
    public ReactiveCommand Remove { get; }

    /// <summary>
    ///    キャッシュが既に削除されているかの判定をし削除する
    /// </summary>
    private void TryRemoveCache()
    {
        // The Contains check makes a second removal of the same entry do nothing.
        if (Authenticator.InternalCached.Contains(Cached))
            Authenticator.InternalCached.Remove(Cached);
    }
}
