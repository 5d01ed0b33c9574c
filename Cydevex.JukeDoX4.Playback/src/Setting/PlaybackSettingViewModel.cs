/*
 * Backs a playback settings page. It wraps a PlaybackOptionOwner and exposes Reset and Save
 * commands that forward to that owner. It also offers option lists describing how table reading
 * moves between cells, and three small static sample tables for previewing table layouts. The
 * commands are owned by the generated disposable field, so disposal releases their subscriptions.
 */
using System.Data;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Data;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.WPF.ViewModels;
using Cydevex.SourceGenerators.Disposable;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.JukeDoX4.Playback.Setting;

[Disposable("_d")]
[Logging("StaticLogger", "_logger")]
public sealed partial class PlaybackSettingViewModel : IHeaderItemAware, IDisposable
{
    /// <summary>
    /// Fixed header text; every instance returns the same string.
    /// </summary>
    public string Header { get; } = "読み上げ詳細設定";

    /// <summary>
    /// Setting is assigned before the commands are created, so their handlers never see an
    /// unassigned Setting; the argument is stored without a null check.
    /// </summary>
    public PlaybackSettingViewModel(PlaybackOptionOwner settingManager)
    {
        Setting = settingManager;
        // Both commands are added to _d, so disposing the view model ends their subscriptions.
        Reset = new ReactiveCommand().WithSubscribe(OnReset)
            .AddTo(_d);
        Save = new ReactiveCommand().WithSubscribe(OnSave)
            .AddTo(_d);
    }

    public PlaybackOptionOwner Setting { get; }

    /// <summary>
    /// Each entry pairs an enum value with the description text offered for that choice.
    /// </summary>
    public EnumViewModel<TableOrientationPriority>[] TableOrientationPriorityValues { get; } =
    [
        new(TableOrientationPriority.HorizontalFirst, "セルの読み上げが終わったあと、横方向に移動したセル(既定で右)を読みあげます。"),
        new(TableOrientationPriority.VerticalFirst, "セルの読み上げが終わったあと、縦方向に移動したセル(既定で下)を読みあげます。")
    ];

    /// <summary>
    /// Two choices, one per horizontal direction, each with its description text.
    /// </summary>
    public EnumViewModel<TableHorizontalOrientation>[] TableHorizontalOrientationValues { get; } =
    [
        new(TableHorizontalOrientation.LeftToRight,
            "セルの読み上げが終わったあと、横方向に移動するとき右方向に移動します。"),
        new(TableHorizontalOrientation.RightToLeft, "セルの読み上げが終わったあと、横方向に移動するとき左方向に移動します。")
    ];

    public EnumViewModel<TableVerticalOrientation>[] TableVerticalOrientationValues { get; } = [
        new(TableVerticalOrientation.TopToBottom, "セルの読み上げが終わったあと、縦方向に移動するとき下方向に移動します。"),
        new(TableVerticalOrientation.BottomToTop, "セルの読み上げが終わったあと、縦方向に移動するとき上方向に移動します。")
    ];

    public ReactiveCommand Reset { get; }
    
    public ReactiveCommand Save { get; }
    
    /// <summary>
    /// These return shared static tables, so every instance binds to the same DataTable objects.
    /// </summary>
    public DataTable SampleData1 => StaticSampleData1;
    public DataTable SampleData2 => StaticSampleData2;
    public DataTable SampleData3 => StaticSampleData3;

    /// <summary>
    /// Public, so callers can reset directly as well as through the Reset command; all the work is
    /// done by the option owner.
    /// </summary>
    public void OnReset()
    {
        Setting.Reset();
    }
    
    /// <summary>
    /// Reachable only through the Save command subscription; the work is left to Setting.Save.
    /// </summary>
    private void OnSave()
    {
        Setting.Save();
    }

    /// <summary>
    /// Each sample is three columns by three rows, with empty strings as blank cells.
    /// </summary>
    private static readonly DataTable StaticSampleData1 = new DataTableBuilder("SampleData1")
        .Column("1")
        .Column("2")
        .Column("3")
        .Row("", "", "A1")
        .Row("A2", "", "")
        .Row("", "", "B1")
        .Build();
    
    /// <summary>
    /// Same as the first sample except for the added B2 in the top-left cell.
    /// </summary>
    private static readonly DataTable StaticSampleData2 = new DataTableBuilder("SampleData2")
        .Column("1")
        .Column("2")
        .Column("3")
        .Row("B2", "", "A1")
        .Row("A2", "", "")
        .Row("", "", "B1")
        .Build();
    
    /// <summary>
    /// Puts values in the four corners and leaves the middle row and column blank.
    /// </summary>
    private static readonly DataTable StaticSampleData3 = new DataTableBuilder("SampleData3")
        .Column("1")
        .Column("2")
        .Column("3")
        .Row("A2", "", "A1")
        .Row("", "", "")
        .Row("B2", "", "B1")
        .Build();
}
