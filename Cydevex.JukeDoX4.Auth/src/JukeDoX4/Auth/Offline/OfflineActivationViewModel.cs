/*
 * Data context for the offline activation page. It turns each capability flag of the
 * OfflineAuthenticator into a command: create the request file, copy its path, copy the support
 * address, open the mailer, and read the response. Each command checks one shared BusyNotifier
 * first, so only one action runs at a time. The request-file path and the address are exposed as
 * read-only properties for the view to bind to. The commands and subscriptions are added to _d, so
 * disposing the view model releases them.
 */
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Input;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Reactive.Bindings.Notifiers;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.JukeDoX4.Authentication.Offline;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Auth.Offline;

/// <summary>
///     オフラインアクティベーションソースファイル作成画面のデータコンテキスト
/// </summary>
[Disposable("_d")]
internal sealed partial class OfflineActivationViewModel : IHeaderItemAware
{
    /// <summary>
    ///     ビジー状態通知クラス
    /// </summary>
    private BusyNotifier BusyNotifier { get; } = new();

    /// <inheritdoc />
    public string Header { get; } = "オフライン認証";

    /// <summary>
    ///     新しいインスタンスを生成する
    /// </summary>
    /// <param name="offlineAuthenticator">オフラインアクティベーション認証クラス</param>
    public OfflineActivationViewModel(OfflineAuthenticator offlineAuthenticator)
    {
        OfflineAuthenticator = offlineAuthenticator;
        // Index 0 selects the first tab when the page opens.
        SelectedTab = new ReactivePropertySlim<int>(0).AddTo(_d);

        SerialCodeDetail = offlineAuthenticator.SerialCodeDetail;

        // The authenticator's path object becomes a string for binding, and null stays null, so
        // nothing is shown before a request file exists.
        CreatedRequestFile = offlineAuthenticator.CreatedRequestFile.Select(x => x is null ? null : x.ToString()).ToReadOnlyReactivePropertySlim().AddTo(_d);

        MailAddress = offlineAuthenticator.MailAddress;

        // The command is enabled only while CanCreateRequest's latest value is true.
        CreateRequest = offlineAuthenticator.CanCreateRequest.ToReactiveCommand()
            .WithSubscribe(
                () =>
                {
                    // Returns at once if another command is still holding the notifier.
                    if (BusyNotifier.IsBusy)
                        return;

                    // Disposing the token when the block ends clears IsBusy, even if the call
                    // throws.
                    using var process = BusyNotifier.ProcessStart();
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        offlineAuthenticator.CreateRequest();
                    }
                    finally
                    {
                        // This runs in finally, so the wait cursor is removed even if
                        // CreateRequest throws.
                        Mouse.OverrideCursor = null;
                    }
                },
                d => d.AddTo(_d)).AddTo(_d);

        CopyPath = offlineAuthenticator.CanCopyPath.ToReactiveCommand()
            .WithSubscribe(
                () =>
                {
                    if (BusyNotifier.IsBusy)
                        return;

                    using var process = BusyNotifier.ProcessStart();
                    // Puts the file on the clipboard as a file drop list, so it can be pasted as a
                    // file rather than as path text.
                    Clipboard.SetFileDropList(new() { CreatedRequestFile.Value});
                },
                d => d.AddTo(_d)).AddTo(_d);

        CopyAddress = offlineAuthenticator.CanCopyAddress.ToReactiveCommand()
            .WithSubscribe(
                () =>
                {
                    if (BusyNotifier.IsBusy)
                        return;

                    using var process = BusyNotifier.ProcessStart();
                    // Copies the current address as plain text.
                    Clipboard.SetText(MailAddress.Value, TextDataFormat.Text);
                },
                d => d.AddTo(_d)).AddTo(_d);

        ExecuteMailer = offlineAuthenticator.CanExecuteMailer.ToReactiveCommand()
            .WithSubscribe(
                () =>
                {
                    if (BusyNotifier.IsBusy)
                        return;
                    
                    using var process = BusyNotifier.ProcessStart();
                    offlineAuthenticator.ExecuteMailer();
                } ).AddTo(_d);

        ReadResponse = offlineAuthenticator.CanReadResponse.ToReactiveCommand()
            .WithSubscribe(
                () =>
                {
                    if (BusyNotifier.IsBusy)
                        return;
                    
                    using var process = BusyNotifier.ProcessStart();
                    try
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                        // Reading the response can take time, so the wait cursor is shown until
                        // the finally block clears it.
                        offlineAuthenticator.ReadResponse();
                    }
                    finally
                    {
                        Mouse.OverrideCursor = null;
                    }
                }).AddTo(_d);
    }

    /// <summary>
    ///     オフライン認証クラスのインスタンスを取得する
    /// </summary>
    public OfflineAuthenticator OfflineAuthenticator { get; }

    /// <summary>
    ///     選択済みのタブを取得、設定する
    /// </summary>
    public ReactivePropertySlim<int> SelectedTab { get; }

    /// <summary>
    ///     シリアルコードの簡易表示を取得する
    /// </summary>
    public ReadOnlyReactivePropertySlim<string> SerialCodeDetail { get; }

    /// <summary>
    ///     作成したファイルパスを取得する
    /// </summary>
    public IReadOnlyReactiveProperty<string> CreatedRequestFile { get; }

    /// <summary>
    ///     サポート用メールスアドレスを取得する
    /// </summary>
    public IReadOnlyReactiveProperty<string> MailAddress { get; }

    /// <summary>
    ///     ファイル作成コマンドを取得する
    /// </summary>
    public ReactiveCommand CreateRequest { get; }

    /// <summary>
    ///     ファイルパスのコピーコマンドを取得する
    /// </summary>
    public ReactiveCommand CopyPath { get; }

    /// <summary>
    ///     メールアドレスのコピーコマンドを取得する
    /// </summary>
    public ReactiveCommand CopyAddress { get; }

    /// <summary>
    ///    メール送信コマンドを取得する
    /// </summary>
    public ReactiveCommand ExecuteMailer { get; }

    /// <summary>
    ///    応答ファイルを読み取ってアクティベートするコマンドを取得する
    /// </summary>
    public ReactiveCommand ReadResponse { get; }
}
