using global::Cydevex.SourceGenerators.Options;

namespace Cydevex.JukeDoX4.Playback.Setting;

[RecordObservableMember(typeof(PlaybackOption), nameof(PlaybackOptionOwner.CurrentValue), "Internal", false)]
public sealed partial class PlaybackOptionOwner : Cydevex.Extensions.Options.OptionsOwner<PlaybackOption>, global::System.ComponentModel.INotifyPropertyChanged, global::System.ComponentModel.INotifyPropertyChanging
{
    public PlaybackOptionOwner(Cydevex.Extensions.Options.JsonSettingRegistry settingRegistry) : base(settingRegistry) { }

    /// <summary>
    /// 章モードで再生する(再生する対象のタグをチャプター名にする)
    /// </summary>
    public bool PlayTextByChapter
    {
        get => InternalCurrentValue.PlayTextByChapter;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.PlayTextByChapter, value)) { return; }
            OnPropertyChanging(PlayTextByChapterChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { PlayTextByChapter = value };
            OnPropertyChanged(PlayTextByChapterChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs PlayTextByChapterChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("PlayTextByChapter");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs PlayTextByChapterChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("PlayTextByChapter");

    /// <summary>
    /// 再生に同期して読み上げ対象を自動で選択する
    /// </summary>
    public bool AutoSelectToReading
    {
        get => InternalCurrentValue.AutoSelectToReading;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.AutoSelectToReading, value)) { return; }
            OnPropertyChanging(AutoSelectToReadingChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { AutoSelectToReading = value };
            OnPropertyChanged(AutoSelectToReadingChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs AutoSelectToReadingChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("AutoSelectToReading");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs AutoSelectToReadingChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("AutoSelectToReading");

    /// <summary>
    /// 読み上げ対象に同期してスクロールさせる
    /// </summary>
    public bool ScrollToReading
    {
        get => InternalCurrentValue.ScrollToReading;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.ScrollToReading, value)) { return; }
            OnPropertyChanging(ScrollToReadingChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { ScrollToReading = value };
            OnPropertyChanged(ScrollToReadingChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs ScrollToReadingChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("ScrollToReading");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs ScrollToReadingChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("ScrollToReading");

    /// <summary>
    /// 無音を排除する
    /// </summary>
    public bool TrimReading
    {
        get => InternalCurrentValue.TrimReading;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.TrimReading, value)) { return; }
            OnPropertyChanging(TrimReadingChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { TrimReading = value };
            OnPropertyChanged(TrimReadingChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs TrimReadingChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("TrimReading");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs TrimReadingChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("TrimReading");

    /// <summary>
    /// コンテキスト別にループ
    /// </summary>
    public bool ContextualLoop
    {
        get => InternalCurrentValue.ContextualLoop;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.ContextualLoop, value)) { return; }
            OnPropertyChanging(ContextualLoopChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { ContextualLoop = value };
            OnPropertyChanged(ContextualLoopChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs ContextualLoopChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("ContextualLoop");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs ContextualLoopChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("ContextualLoop");

    /// <summary>
    /// 詳細なループ設定を使う
    /// </summary>
    public bool UseExpertLoopOption
    {
        get => InternalCurrentValue.UseExpertLoopOption;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.UseExpertLoopOption, value)) { return; }
            OnPropertyChanging(UseExpertLoopOptionChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { UseExpertLoopOption = value };
            OnPropertyChanged(UseExpertLoopOptionChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs UseExpertLoopOptionChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("UseExpertLoopOption");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs UseExpertLoopOptionChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("UseExpertLoopOption");

    /// <summary>
    /// ポリシーがFileListの時にループ、ファイル終端でループする。
    /// </summary>
    public bool LoopInFileList
    {
        get => InternalCurrentValue.LoopInFileList;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.LoopInFileList, value)) { return; }
            OnPropertyChanging(LoopInFileListChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { LoopInFileList = value };
            OnPropertyChanged(LoopInFileListChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs LoopInFileListChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("LoopInFileList");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs LoopInFileListChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("LoopInFileList");

    /// <summary>
    /// ポリシーがChapterListの時にループ、ファイル終端でループする。
    /// </summary>
    public bool LoopInChapterList
    {
        get => InternalCurrentValue.LoopInChapterList;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.LoopInChapterList, value)) { return; }
            OnPropertyChanging(LoopInChapterListChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { LoopInChapterList = value };
            OnPropertyChanged(LoopInChapterListChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs LoopInChapterListChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("LoopInChapterList");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs LoopInChapterListChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("LoopInChapterList");

    /// <summary>
    /// ポリシーがReadingsの時にループ、ファイル終端でループする。
    /// </summary>
    public bool LoopInReadings
    {
        get => InternalCurrentValue.LoopInReadings;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<bool>.Default.Equals(InternalCurrentValue.LoopInReadings, value)) { return; }
            OnPropertyChanging(LoopInReadingsChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { LoopInReadings = value };
            OnPropertyChanged(LoopInReadingsChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs LoopInReadingsChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("LoopInReadings");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs LoopInReadingsChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("LoopInReadings");

    /// <summary>
    /// 音声再生中のプレイリスト表示優先方向
    /// </summary>
    public Cydevex.Extensions.Collections.Table.TableOrientationPriority TableOrientationPriority
    {
        get => InternalCurrentValue.TableOrientationPriority;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<Cydevex.Extensions.Collections.Table.TableOrientationPriority>.Default.Equals(InternalCurrentValue.TableOrientationPriority, value)) { return; }
            OnPropertyChanging(TableOrientationPriorityChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { TableOrientationPriority = value };
            OnPropertyChanged(TableOrientationPriorityChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs TableOrientationPriorityChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("TableOrientationPriority");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs TableOrientationPriorityChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("TableOrientationPriority");

    /// <summary>
    /// 音声再生中のプレイリスト表示優先水平方向
    /// </summary>
    public Cydevex.Extensions.Collections.Table.TableHorizontalOrientation TableHorizontalOrientation
    {
        get => InternalCurrentValue.TableHorizontalOrientation;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<Cydevex.Extensions.Collections.Table.TableHorizontalOrientation>.Default.Equals(InternalCurrentValue.TableHorizontalOrientation, value)) { return; }
            OnPropertyChanging(TableHorizontalOrientationChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { TableHorizontalOrientation = value };
            OnPropertyChanged(TableHorizontalOrientationChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs TableHorizontalOrientationChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("TableHorizontalOrientation");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs TableHorizontalOrientationChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("TableHorizontalOrientation");

    /// <summary>
    /// 音声再生中のプレイリスト表示優先垂直方向
    /// </summary>
    public Cydevex.Extensions.Collections.Table.TableVerticalOrientation TableVerticalOrientation
    {
        get => InternalCurrentValue.TableVerticalOrientation;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<Cydevex.Extensions.Collections.Table.TableVerticalOrientation>.Default.Equals(InternalCurrentValue.TableVerticalOrientation, value)) { return; }
            OnPropertyChanging(TableVerticalOrientationChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { TableVerticalOrientation = value };
            OnPropertyChanged(TableVerticalOrientationChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs TableVerticalOrientationChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("TableVerticalOrientation");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs TableVerticalOrientationChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("TableVerticalOrientation");

    /// <summary>
    /// 音声再生中のプレイリスト表示移動戦略
    /// </summary>
    public Cydevex.Extensions.Collections.Bidimensional.Position2DMoveStrategy TableFreeMoveMode
    {
        get => InternalCurrentValue.TableFreeMoveMode;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<Cydevex.Extensions.Collections.Bidimensional.Position2DMoveStrategy>.Default.Equals(InternalCurrentValue.TableFreeMoveMode, value)) { return; }
            OnPropertyChanging(TableFreeMoveModeChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { TableFreeMoveMode = value };
            OnPropertyChanged(TableFreeMoveModeChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs TableFreeMoveModeChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("TableFreeMoveMode");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs TableFreeMoveModeChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("TableFreeMoveMode");

    /// <summary>
    /// ヒストリー保存件数上限(再生マーカ保存機能)
    /// </summary>
    public int HistoryCount
    {
        get => InternalCurrentValue.HistoryCount;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<int>.Default.Equals(InternalCurrentValue.HistoryCount, value)) { return; }
            OnPropertyChanging(HistoryCountChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { HistoryCount = value };
            OnPropertyChanged(HistoryCountChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs HistoryCountChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("HistoryCount");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs HistoryCountChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("HistoryCount");

    /// <summary>
    /// 再生マーカー保存ファイルパス
    /// </summary>
    public Cydevex.Extensions.Location.SpecialPath HistoryFile
    {
        get => InternalCurrentValue.HistoryFile;
        set
        {
            if (global::System.Collections.Generic.EqualityComparer<Cydevex.Extensions.Location.SpecialPath>.Default.Equals(InternalCurrentValue.HistoryFile, value)) { return; }
            OnPropertyChanging(HistoryFileChangingEventArgs);
            InternalCurrentValue = InternalCurrentValue with { HistoryFile = value };
            OnPropertyChanged(HistoryFileChangedEventArgs);
        }
    }

    private static readonly global::System.ComponentModel.PropertyChangingEventArgs HistoryFileChangingEventArgs = new global::System.ComponentModel.PropertyChangingEventArgs("HistoryFile");
    private static readonly global::System.ComponentModel.PropertyChangedEventArgs HistoryFileChangedEventArgs = new global::System.ComponentModel.PropertyChangedEventArgs("HistoryFile");
}
