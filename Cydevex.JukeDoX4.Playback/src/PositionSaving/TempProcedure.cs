/*
 * Pairs a saved LastPlayPosition with a StateModelProcedure and tracks whether that position's
 * last file is still in a changing file list. Available is computed once in the constructor from
 * the list's current value, then recomputed on every emission of the list through a subscription
 * held in _d. PlaybackType forwards the position's Type. Disposing ends the subscription, so
 * Available stops updating.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Runtime.Serialization;
using CommunityToolkit.Mvvm.ComponentModel;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Modularity;
using Cydevex.JukeDoX.FileList;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

/// <summary>
/// 一時保存された処理記録
/// ExecutableProcedureはコピーで足りるがコピーで足りなかったキャンセルトークンがあるので
/// 今後支障が出る可能性もある
/// 当面はキャンセルトークンがいらないだけの同様の処理記録が一時保存されるクラス。
/// <see cref="LastPlayPosition"/>を読み込みファイルリストに有効データが含まれるかを検出する
/// </summary>
[Disposable("_d")]
internal sealed partial class TempProcedure : ObservableObject, IDisposable
{
    public LastPlayPosition LastPlayPosition { get; }

    public StateModelProcedure<string> ModelProcedure { get; }

    [ObservableProperty]
    private bool _available;

    private readonly ReadOnlyReactivePropertySlim<IReadOnlyList<FileListItem>> _items;

    public TempProcedure(LastPlayPosition lastPlayPosition,
        StateModelProcedure<string> modelProcedure, ReadOnlyReactivePropertySlim<IReadOnlyList<FileListItem>> items)
    {
        _items = items;
        LastPlayPosition = lastPlayPosition;
        ModelProcedure = modelProcedure;

        // The backing field is written directly here, so no change notification is raised while
        // the object is being built. An empty list gives false.
        _available = items.Value.Any(x => x.DocumentOrigin.Equals(LastPlayPosition.LastFile));

        // The subscription is added to _d, so it lives until Dispose.
        items.Subscribe(OnNext).AddTo(_d);
    }

    /// <summary>
    /// 先行再生種別を示す
    /// </summary>
    public PlaybackType PlaybackType => LastPlayPosition.Type;

    private void OnNext(IReadOnlyList<FileListItem> obj)
    {
        // Matching uses DocumentOrigin.Equals against LastFile. The generated Available setter
        // raises PropertyChanged when the value changes.
        Available = obj.Any(x => x.DocumentOrigin.Equals(LastPlayPosition.LastFile));
    }

    [IgnoreDataMember]
    private bool disposedValue;
    
    [IgnoreDataMember]
    private readonly CompositeDisposable _d = [];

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
    /// The disposedValue flag makes repeated calls do nothing. Only the disposing path releases _d,
    /// and with it the list subscription.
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

    ~TempProcedure()
    {
        // このコードを変更しないでください。クリーンアップ コードを 'Dispose(bool disposing)' メソッドに記述します
        Dispose(false);
    }
}
