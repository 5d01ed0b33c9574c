using System;
using System.Collections.Generic;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Input;

using Reactive.Bindings;
using Reactive.Bindings.Extensions;

using Cydevex.Extensions.Collections.ObjectModel;
using Cydevex.Extensions.Reactive;

namespace Cydevex.Extensions.WPF.Menus;

/// <summary>
/// Every property, command and subscription created here is added to _d and released by Dispose. A
/// child list passed in ready-made is only stored, so its owner must dispose it and its items.
/// </summary>
public sealed class MenuItemSource : IDisposable
{
    /// <summary>
    /// 項目のヘッダーを取得します。
    /// </summary>
    /// <value>
    /// 項目のヘッダー。
    /// </value>
    public ReadOnlyReactivePropertySlim<string> Header { get; }

    /// <summary>
    /// ヒント テキストを取得します。
    /// </summary>
    /// <value>
    /// ヒント テキスト。
    /// </value>
    public ReadOnlyReactivePropertySlim<string> Tooltip { get; }

    /// <summary>
    /// このコマンド ソースが実行されるときに呼び出されるコマンドを取得します。
    /// </summary>
    /// <value>
    /// このコマンドが実行されるときに呼び出されるコマンド。
    /// </value>
    public ICommand? Command { get; }

    /// <summary>
    /// 子要素のコレクションを取得します。
    /// </summary>
    /// <value>
    /// 子要素のコレクション。
    /// </value>
    public IReadonlyObservableList<MenuItemSource>? Items { get; }

    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <see cref="Command"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <param name="header">メニュー項目のヘッダー テキスト。</param>
    /// <param name="command">メニュー項目が実行されるときに呼び出されるコマンド。</param>
    public MenuItemSource(string header, System.Windows.Input.ICommand command)
    {
        // Observable.Empty never emits, so Header keeps the initial text for the item's lifetime.
        // Tooltip repeats the header text because this overload takes no tooltip.
        Header = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), header).AddTo(_d);
        Tooltip = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), header).AddTo(_d);
        Command = command;
        Items = null;
    }

    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <see cref="Command"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <param name="header">メニュー項目のヘッダー テキスト。</param>
    /// <param name="modelProcedure">実行可否と実行時の処理を提供する手続き。</param>
    public MenuItemSource(string header, Cydevex.Extensions.Modularity.ModelProcedure modelProcedure) : this(header, null, modelProcedure.CanExecute, modelProcedure.Execute)
    {
    }

    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <see cref="Command"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <param name="header">メニュー項目のヘッダー テキスト。</param>
    /// <param name="modelProcedure">実行可否と実行時の処理を提供する手続き。</param>
    public MenuItemSource(IObservable<string> header, Cydevex.Extensions.Modularity.ModelProcedure modelProcedure) : this(header, null, modelProcedure.CanExecute, modelProcedure.Execute)
    {
    }

    /// <summary>
    ///  <see cref="Header"/>, <see cref="Tooltip"/>, <see cref="Command"/>, <paramref name="canExecute"/>, <paramref name="execute"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <remarks>
    /// コマンドは <see cref="ReactiveCommand"/> で実行されます。
    /// </remarks>
    /// <param name="header">
    /// メニュー項目のヘッダー テキスト。
    /// </param>
    /// <param name="canExecute">
    /// このコマンドが実行できるかどうかを示す bool。
    /// </param>
    /// <param name="execute">
    /// このメニューが実行されるときに呼び出されるアクション。
    /// </param>
    public MenuItemSource(string header, IObservable<bool> canExecute, Action execute) : this(header, null, canExecute, execute)
    {
    }

    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <see cref="Command"/>, <paramref name="toolTip"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <remarks>
    /// コマンドは <see cref="ReactiveCommand"/> で実行されます。
    /// </remarks>
    /// <param name="header">
    ///  メニュー項目のヘッダー テキスト。
    /// </param>
    /// <param name="toolTip">
    /// ヒント テキスト。ヘッダー テキストをマウスでポイントしたときに表示されます。
    /// </param>
    /// <param name="canExecute">
    /// このコマンドが実行できるかどうかを示す bool。
    /// </param>
    /// <param name="execute">
    /// このメニューが実行されるときに呼び出されるアクション。
    /// </param>
    public MenuItemSource(string header, string? toolTip, IObservable<bool> canExecute, Action execute)
    {
        Header = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), header).AddTo(_d);
        // A null toolTip stays null here. The observable overload falls back to the header
        // instead.
        Tooltip = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), toolTip).AddTo(_d);
        // The subscription made by WithSubscribe goes into _d through the callback, so execute
        // stops being called once this item is disposed.
        Command = canExecute.ToReactiveCommand().WithSubscribe(execute, d => d.AddTo(_d)).AddTo(_d);
        Items = null;
    }

    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <see cref="Command"/>, <paramref name="toolTip"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <remarks>
    /// コマンドは <see cref="ReactiveCommand"/> で実行されます。
    /// </remarks>
    /// <param name="header">
    ///  メニュー項目のヘッダー テキスト。
    /// </param>
    /// <param name="toolTip">
    /// ヒント テキスト。ヘッダー テキストをマウスでポイントしたときに表示されます。
    /// </param>
    /// <param name="canExecute">
    /// このコマンドが実行できるかどうかを示す bool。
    /// </param>
    /// <param name="execute">
    /// このメニューが実行されるときに呼び出されるアクション。
    /// </param>
    public MenuItemSource(IObservable<string> header, IObservable<string>? toolTip, IObservable<bool> canExecute, Action execute)
    {
        // With no initial value, Header holds null until header first emits.
        Header = header.ToReadOnlyReactivePropertySlim().AddTo(_d);
        // When toolTip is null, header gets a second, separate subscription. A cold sequence
        // therefore runs twice, once for Header and once for Tooltip.
        Tooltip = (toolTip ?? header).ToReadOnlyReactivePropertySlim().AddTo(_d);
        Command = canExecute.ToReactiveCommand().WithSubscribe(execute, d => d.AddTo(_d)).AddTo(_d);
        Items = null;
    }

    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <paramref name="items"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <param name="header">
    ///  メニュー項目のヘッダー テキスト。
    /// </param>
    /// <param name="items">
    ///  子要素のコレクション。
    /// </param>
    public MenuItemSource(string header, IObservable<IReadOnlyList<MenuItemSource>> items)
    {
        Header = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), header).AddTo(this._d);
        Tooltip = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), header).AddTo(this._d);
        Command = null;
        // The collection built from items is owned by this item and disposed with it.
        Items = items.ToReadOnlyObservableCollection().AddTo(_d);
    }

    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <paramref name="items"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <param name="header">
    ///  メニュー項目のヘッダー テキスト。
    /// </param>
    /// <param name="items">
    ///  子要素のコレクション。
    /// </param>
    public MenuItemSource(string header, IReadonlyObservableList<MenuItemSource> items)
    {
        Header = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), header).AddTo(_d);
        Tooltip = new ReadOnlyReactivePropertySlim<string>(Observable.Empty<string>(), header).AddTo(_d);
        Command = null;
        // The list is kept as given and never added to _d. Disposing this item leaves it and its
        // children alive.
        Items = items;
    }
    
    
    /// <summary>
    /// <see cref="Header"/>, <see cref="Tooltip"/>, <paramref name="items"/> を指定してメニュー ソースを初期化します。
    /// </summary>
    /// <param name="header">
    ///  メニュー項目のヘッダー テキスト。
    /// </param>
    /// <param name="items">
    ///  子要素のコレクション。
    /// </param>
    public MenuItemSource(IObservable<string> header, IReadonlyObservableList<MenuItemSource> items)
    {
        Header = header.ToReadOnlyReactivePropertySlim().AddTo(_d);
        // Two properties mean two subscriptions to header. Both are disposed through _d.
        Tooltip = header.ToReadOnlyReactivePropertySlim().AddTo(_d);
        Command = null;
        Items = items;
    }

    /// <summary>ディスポーザブルな管理対象リソースを保持するコレクションを取得します。</summary>
    [global::System.Runtime.Serialization.IgnoreDataMember]
    private readonly global::System.Reactive.Disposables.CompositeDisposable _d = new global::System.Reactive.Disposables.CompositeDisposable();
    [global::System.Runtime.Serialization.IgnoreDataMember]
    private bool disposedValue;


    /// <summary>管理対象のリソースを解放します。</summary>
    /// <param name="disposing">マネージ オブジェクトを解放するとき <c>true</c>、それ以外のとき <c>false</c>。</param>
    private void Dispose(bool disposing)
    {
        // Later calls to Dispose do nothing.
        if (disposedValue)
        {
            return;
        }

        // On the finalizer path disposing is false, so _d is not touched. Its contents may already
        // have been finalized.
        if (disposing)
        {
            _d.Dispose();
        }
        disposedValue = true;
    }

    /// <summary>ファイナライザーでリソースを解放します。</summary>
    ~MenuItemSource()
    {
        Dispose(false);
    }

    /// <summary>管理対象リソースを解放します。</summary>
    public void Dispose()
    {
        Dispose(true);
        // After an explicit Dispose the finalizer has nothing left to do, so it is skipped.
        global::System.GC.SuppressFinalize(this);
    }
}
