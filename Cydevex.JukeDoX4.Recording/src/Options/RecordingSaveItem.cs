/*
 * Builds a live preview of how one recording source is split into recording units. Seven option
 * properties from the chapter, table and splitter options are merged into one
 * RecordingSplitParameter, and each new parameter re-runs the source's Split and stores the result
 * as a read-only list. The document facts are passed straight through from the source. Both
 * derived properties are held in _d, so disposing stops them from reacting to option changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Runtime.Serialization;
using Reactive.Bindings;
using Reactive.Bindings.Extensions;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Linq;
using Cydevex.JukeDoX4.Recording.Options.Chapter;
using Cydevex.JukeDoX4.Recording.Options.Splitting;
using Cydevex.JukeDoX4.Recording.Options.Table;
using Cydevex.SourceGenerators.Disposable;

namespace Cydevex.JukeDoX4.Recording.Options;

[Disposable("_d")]
public sealed partial class RecordingSaveItem : IDisposable
{
    [IgnoreDataMember] private readonly CompositeDisposable _d = [];
    [IgnoreDataMember] private bool disposedValue;
    private readonly IRecordingSource _source;

    public RecordingSaveItem(IRecordingSource source, RecordingChapterOption chapterOption,
        RecordingTableOption tableOption, RecordingSplitterOption splitterOption)
    {
        _source = source;
        // CombineLatest emits only once all seven sources have produced a value, so the initial
        // parameter built from their current Value keeps this property populated from the start.
        RecordingSplitParameter = Observable.CombineLatest(
                chapterOption.EnablePerChapter,
                tableOption.TableRecordingSplitOption,
                tableOption.TableOrientationPriority,
                tableOption.TableHorizontalOrientation,
                tableOption.TableVerticalOrientation,
                splitterOption.EnableSplitting,
                splitterOption.SelectedSplitters,
                (perChapter, option, priority, horizontal, vertical, enableSplitting, splitters) =>
                    new RecordingSplitParameter(perChapter, option, priority, horizontal, vertical,
                        enableSplitting, splitters))
            .ToReadOnlyReactivePropertySlim(
                new RecordingSplitParameter(
                    chapterOption.EnablePerChapter.Value,
                    tableOption.TableRecordingSplitOption.Value,
                    tableOption.TableOrientationPriority.Value,
                    tableOption.TableHorizontalOrientation.Value,
                    tableOption.TableVerticalOrientation.Value,
                    splitterOption.EnableSplitting.Value,
                    splitterOption.SelectedSplitters.Value))
            .AddTo(_d);
        // ToReadOnlyList materialises Split once per parameter change, so readers of
        // RecordingItems never re-enumerate the source; the empty array is only the placeholder
        // before a parameter is seen. Split runs on whatever thread raised the option change.
        RecordingItems = this.RecordingSplitParameter
            .Select(parameter =>
                _source.Split(parameter).ToReadOnlyList())
            .ToReadOnlyReactivePropertySlim<IReadOnlyList<RecordingUnit>>(Array.Empty<RecordingUnit>())
            .AddTo(_d);
    }

    public DocumentOrigin DocumentOrigin => _source.DocumentOrigin;
    public bool IsChapter => _source.IsChapter;
    public bool IsTable => _source.IsTable;
    public IReadOnlyReactiveProperty<RecordingSplitParameter> RecordingSplitParameter { get; }
    public IReadOnlyReactiveProperty<IReadOnlyList<RecordingUnit>> RecordingItems { get; }

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }
}
