/*
 * A Prism dialog view model that shows the playback service's temporary procedures as a list of
 * HistoryItemViewModel items. The constructor projects CompositePlaybackService.TempProcedures
 * through ToConverted, wrapping each element in a new HistoryItemViewModel, and registers the
 * result with _d, so disposing the view model releases the projection. The dialog hooks are fixed:
 * the title is constant, CanCloseDialog always allows closing, and opening or closing runs no
 * work. RequestClose is the event through which the dialog host can be asked to close the view.
 */
using System;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using Microsoft.Extensions.Logging;
using Prism.Services.Dialogs;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

[Logging("StaticLogger", "_logger")]
[Disposable("_d")]
public sealed class PlayHistoryViewModel : IDialogAware, IDisposable
{
    /// <summary>再生履歴のタイトルを表す文字列を取得します。</summary>
    public string Title => "再生履歴";

    [IgnoreDataMember]
    private readonly Microsoft.Extensions.Logging.ILogger<PlayHistoryViewModel> _logger = LogManager.CreateLogger<PlayHistoryViewModel>();

    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

    [IgnoreDataMember]
    private static readonly Microsoft.Extensions.Logging.ILogger StaticLogger = LogManager.CreateLogger(nameof(PlayHistoryViewModel));

    /// <summary>
    /// 指定されたサービスを使用して、再生履歴ビューモデルのインスタンスを初期化します。
    /// </summary>
    /// <param name="compositePlaybackService">再生履歴データの取得および管理を行う <see cref="CompositePlaybackService"/> のインスタンス。</param>
    public PlayHistoryViewModel(CompositePlaybackService compositePlaybackService)
    {
        CompositePlaybackService = compositePlaybackService;
        
        // Each source element gets its own HistoryItemViewModel. AddTo ties the converted list's
        // lifetime to this view model's Dispose.
        Items = CompositePlaybackService.TempProcedures.ToConverted(x => new HistoryItemViewModel(x)).AddTo(_d);
    }

    public CompositePlaybackService CompositePlaybackService { get; }

    public IReadonlyObservableList<HistoryItemViewModel> Items { get; }

    /// <summary>
    /// ダイアログの閉じる要求をクライアントに要求する
    /// バインディングで接続するのでソースコード中に表示されない #IDialogAware
    /// </summary>
#pragma warning disable 67
    public event Action<IDialogResult>? RequestClose;
#pragma warning restore 67

    /// <summary>
    /// ダイアログが現在のコンテナから閉じることができるかどうかを判定する。
    /// このアプリケーションの設計では常に閉じるためtrueを返す。 #IDialogAware
    /// </summary>
    /// <returns>ダイアログを閉じることができる場合は true、閉じることができない場合は false。</returns>
    public bool CanCloseDialog()
    {
        return true;
    }

    /// <summary>
    /// ダイアログと共にビューが閉じられたときに、ビューモデルにて実行するタスク。
    /// このアプリケーションの設計では停止するタスクがないため空の実装 #IDialogAware
    /// </summary>
    public void OnDialogClosed()
    {
    }

    /// <summary>
    /// ダイアログのパラメーターが渡されたときにのみ、ビューモデルが実行するタスク。
    /// このアプリケーションの設計では受け取るパラメーターがないため空の実装 #IDialogAware
    /// </summary>
    /// <param name="parameters">ダイアログのパラメータを含むコレクション。</param>
    public void OnDialogOpened(IDialogParameters parameters)
    {
    }

    private void OnRequestClose(IDialogResult obj)
    {
        // The null-conditional call means that raising the event with no subscriber does nothing.
        this.RequestClose?.Invoke(obj);
    }

    [IgnoreDataMember]
    private bool disposedValue;

    /// <summary>
    /// Disposeを実行します。
    /// </summary>
    public void Dispose()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// The disposedValue flag makes repeated calls harmless. The disposing argument decides whether
    /// _d, a managed object, may still be touched.
    /// </summary>
    private void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                _d.Dispose();
            }

            disposedValue = true;
        }
    }

    /// <summary>
    /// The finalizer passes false so that _d is not disposed during finalization, when it may
    /// already have been collected.
    /// </summary>
    ~PlayHistoryViewModel()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(false);
    }
}
