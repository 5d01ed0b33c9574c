/*
 * Exposes the colors of a data grid edit setting object as WPF brushes and one pen that the cell
 * view can bind to. The constructor subscribes to each color property of the setting owner, maps
 * every change through a brush or pen cache and keeps the latest result in a read-only reactive
 * property. Each subscription goes into one composite disposable, so disposing this view model
 * detaches all of them from the setting owner together. The context menu list is only held and
 * passed through.
 */
using Cydevex.JukeDoX4.Edit.DataGrid.Setting;
using Reactive.Bindings;
using Cydevex.Extensions.WPF.Menus;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using System.Windows.Media;

namespace Cydevex.JukeDoX4.Edit.DataGrid.Editor;
/// <summary>
/// Holds the cell brushes and pen, kept in step with a setting owner, plus the cell context menu;
/// the subscriptions in _d live until Dispose is called.
/// </summary>
[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
public sealed class CellPropertyViewModel : System.IDisposable {
    /// <summary>
    /// Each property follows the same chain: ObserveProperty emits the chosen Color of the setting
    /// owner on change, Select maps it to a cached brush, and the reactive property stores it. The
    /// second argument seeds the value from the current color, so a binding reads a brush from the
    /// first moment. AddTo(_d) registers the property so it is released on Dispose. _d is a field
    /// initializer, so it already exists when this body runs.
    /// </summary>
    public CellPropertyViewModel(Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner settingOwner, System.Collections.Generic.IReadOnlyList<Cydevex.Extensions.WPF.Menus.MenuItemSource> cellContextMenu) {
        this.SettingOwner = settingOwner;
        this.CellContextMenu = cellContextMenu;
        // For example, setting NormalCellForeground to another color on the owner makes this
        // property's Value the brush the cache returns for that color, and raises a change
        // notification to the bound view.
        this.NormalCellForeground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.NormalCellForeground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.NormalCellForeground)), _d);
        this.NormalCellBackground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.NormalCellBackground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.NormalCellBackground)), _d);
        // The Selection properties read the owner's SelectedCellForeground and
        // SelectedCellBackground colors.
        this.SelectionCellForeground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.SelectedCellForeground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.SelectedCellForeground)), _d);
        this.SelectionCellBackground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.SelectedCellBackground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.SelectedCellBackground)), _d);
        this.EditingCellForeground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.EditingCellForeground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.EditingCellForeground)), _d);
        this.EditingCellBackground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.EditingCellBackground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.EditingCellBackground)), _d);
        this.EditingCellSelectionForeground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.EditingCellSelectionForeground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.EditingCellSelectionForeground)), _d);
        this.EditingCellSelectionBackground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.EditingCellSelectionBackground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.EditingCellSelectionBackground)), _d);
        // The border pen is built from EditingCellSelectionBackground with a width of 1, so it
        // follows the selection background color rather than a color of its own.
        this.EditingCellSelectionBorder = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Pen>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.EditingCellSelectionBackground)), (x => Cydevex.Extensions.WPF.Converters.SolidColorBrushPenCache.Get(x, 1d))), Cydevex.Extensions.WPF.Converters.SolidColorBrushPenCache.Get(SettingOwner.EditingCellSelectionBackground, 1d)), _d);
        this.ReadingCellForeground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.ReadingCellForeground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.ReadingCellForeground)), _d);
        this.ReadingCellBackground = Reactive.Bindings.Extensions.IDisposableExtensions.AddTo(Reactive.Bindings.ReadOnlyReactivePropertySlim.ToReadOnlyReactivePropertySlim(System.Reactive.Linq.Observable.Select<System.Windows.Media.Color, System.Windows.Media.Brush>(Reactive.Bindings.Extensions.INotifyPropertyChangedExtensions.ObserveProperty<Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner, System.Windows.Media.Color>(SettingOwner, (x => x.ReadingCellBackground)), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get), Cydevex.Extensions.WPF.Converters.SolidColorBrushCache.Get(SettingOwner.ReadingCellBackground)), _d);
    }
    /// <summary>
    /// Excluded from data contract serialization, as it is runtime subscription state and not
    /// setting data.
    /// </summary>
    [System.Runtime.Serialization.IgnoreDataMember]
    private readonly System.Reactive.Disposables.CompositeDisposable _d = new System.Reactive.Disposables.CompositeDisposable();
    /// <summary>
    /// Kept so the view can reach the same setting object the brushes are derived from.
    /// </summary>
    public Cydevex.JukeDoX4.Edit.DataGrid.Setting.DataGridEditSettingOwner SettingOwner { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> NormalCellForeground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> NormalCellBackground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> SelectionCellForeground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> SelectionCellBackground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> EditingCellForeground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> EditingCellBackground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> EditingCellSelectionForeground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> EditingCellSelectionBackground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Pen> EditingCellSelectionBorder { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> ReadingCellForeground { get; }
    public Reactive.Bindings.ReadOnlyReactivePropertySlim<System.Windows.Media.Brush> ReadingCellBackground { get; }
    /// <summary>
    /// Passed in unchanged; this class neither copies nor watches it.
    /// </summary>
    public System.Collections.Generic.IReadOnlyList<Cydevex.Extensions.WPF.Menus.MenuItemSource> CellContextMenu { get; }

    /// <summary>
    /// Releases every subscription in _d and tells the garbage collector that the finalizer no
    /// longer needs to run.
    /// </summary>
    public void Dispose() {
        Dispose(true);
        System.GC.SuppressFinalize(this);
    }
    /// <summary>
    /// Set on the first Dispose call, so later calls return early and _d is disposed only once.
    /// </summary>
    [System.Runtime.Serialization.IgnoreDataMember]
    private bool disposedValue;

    /// <summary>
    /// The disposing flag is true when called from Dispose and false from the finalizer.
    /// </summary>
    private void Dispose(bool disposing) {
        // Makes a repeated Dispose, or the finalizer after Dispose, a no-op.
        if(disposedValue)
            return;

        // The composite is only touched on explicit disposal, because during finalization the
        // objects it holds may already have been finalized.
        if(disposing) {
            _d.Dispose();
        }

        // Also set on the finalizer path, so the object is marked disposed whichever way it ends.
        disposedValue=true;
    }

    /// <summary>
    /// Only reached if Dispose was never called; it passes false, so _d and its subscriptions are
    /// left untouched.
    /// </summary>
    ~CellPropertyViewModel() {
        Dispose(false);
    }
}
