/*
 * Bundles the inputs for one playback request: a playback type, optional file, chapter, text-range
 * and table-cell selections, and an optional options monitor. Convenience constructors build
 * one-entry arrays and dictionaries for a single file, so callers can ask for a file, a chapter,
 * part of a text chapter or some table cells without building the collections themselves. Setting
 * properties read the monitor's current value on each access and fall back to fixed defaults when
 * no monitor was given. The three loop properties and AllowExitRange derive behaviour from the
 * playback type. The Get methods look up the per-file, per-text-chapter and per-table selections
 * and return null when nothing was given.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections.Bidimensional;
using Cydevex.Extensions.Collections.Table;
using Cydevex.JukeDoX.FileList;
using Cydevex.JukeDoX4.Playback.Setting;

namespace Cydevex.JukeDoX4.Playback.LowLevel
{
    /// <summary>
    /// 再生処理を行う上でユーザー設定などだけでは補いきれない再生パラメータを指定するクラス。
    /// 再生パラメータをクラス化しているので油断するとメソッド呼び出しの数だけインスタンス化されるので注意。
    /// </summary>
    /// <param name="Type">
    /// 再生指定タイプ。
    /// </param>
    /// <param name="Files">
    /// 再生対象となるJukeDoX版のファイル一覧<br/>
    /// <see cref="PlaybackType.FileListChecked"/>や<see cref="PlaybackType.FileListFrom"/>など<br/>
    /// 複数ファイルリストの<see cref="FileListItem"/>の中から<br/>
    /// 指定されたファイル一覧<see cref="FileListItem"/>を一連の再生対象とするための指定。
    /// </param>
    /// <param name="Chapters">
    /// JukeDoX版のチャプター情報<br/>
    /// 章立てチャプターは、ファイル情報に対して複数設定されている可能性があるので、<br/>
    /// ファイルごとに設定可能な<see cref="IReadOnlyDictionary{TKey,TValue}"/>
    /// として指定できるようにしている。
    /// </param>
    /// <param name="Text">
    /// テキスト章のテキスト全体に対する一部の再生か全部かを指定する
    /// </param>
    /// <param name="Table">
    /// 表とチャプターの表形式での再生時に、<br/>
    /// 複数の表を含む表全体が再生対象か、一部のセルだけを対象にするか決める為のメンバ。<br/>
    /// </param>
    public sealed record PlayParameter(PlaybackType Type,
        IReadOnlyList<FileListItem>? Files,
        IReadOnlyDictionary<FileListItem, IReadOnlyList<IChapterLike>>? Chapters,
        IReadOnlyDictionary<TextChapter, StringSegment>? Text,
        IReadOnlyDictionary<TableChapter, IReadOnlyList<Position2D>>? Table,
        IOptionsMonitor<PlaybackOption>? Options)
    {
        /// <summary>
        /// Creates a request carrying only the type and options. Files, Chapters, Text and Table
        /// stay null, so GetChapters, GetPlayTextRange and GetPlayCells all return null for any
        /// argument.
        /// </summary>
        public PlayParameter(PlaybackType auto, IOptionsMonitor<PlaybackOption> options)
            : this(auto, null, null, null, null, options)
        {
        }

        /// <summary>
        /// Wraps the single file in a one-element array, so Files is not null for this form. No
        /// chapter, text or cell selection is attached.
        /// </summary>
        public PlayParameter(PlaybackType type, FileListItem fileListItem, IOptionsMonitor<PlaybackOption> options)
            : this(type, new[] { fileListItem }, null, null, null, options)
        {
        }

        /// <summary>
        /// Stores the caller's array itself as Files, so later writes to that array are seen
        /// through this record.
        /// </summary>
        public PlayParameter(PlaybackType type, FileListItem[] fileListItem, IOptionsMonitor<PlaybackOption> options)
            : this(type, fileListItem, null, null, null, options)
        {
        }

        /// <summary>
        /// Attaches the chapter list to that one file only. GetChapters returns it for this file
        /// and null for any other key, and the list is kept as given, not copied.
        /// </summary>
        public PlayParameter(PlaybackType type, FileListItem fileListItem,
            IReadOnlyList<IChapterLike> chapters,
            IOptionsMonitor<PlaybackOption> options)
            : this(type,
                new[] { fileListItem },
                new Dictionary<FileListItem, IReadOnlyList<IChapterLike>>
                {
                    { fileListItem, chapters }
                }, null, null, options)
        {
        }

        /// <summary>
        /// Works like the list form, with the one chapter wrapped in a one-element array, so
        /// GetChapters for this file yields a list of length one.
        /// </summary>
        public PlayParameter(PlaybackType type, FileListItem fileListItem,
            IChapterLike chapter,
            IOptionsMonitor<PlaybackOption> options)
            : this(type,
                new[] { fileListItem },
                new Dictionary<FileListItem, IReadOnlyList<IChapterLike>>
                {
                    {
                        fileListItem, new[] { chapter }
                    }
                },
                null, null, options)
        {
        }

        /// <summary>
        /// テキスト章の一部を再生します。範囲は<see cref="GetPlayTextRange"/>で、章は<see cref="GetChapters"/>で返されます。
        /// </summary>
        public PlayParameter(PlaybackType type, FileListItem fileListItem,
            TextChapter chapter,
            StringSegment text,
            IOptionsMonitor<PlaybackOption> options)
            : this(type,
                new[] { fileListItem },
                new Dictionary<FileListItem, IReadOnlyList<IChapterLike>>
                {
                    {
                        fileListItem, new IChapterLike[] { chapter }
                    }
                },
                new Dictionary<TextChapter, StringSegment>
                {
                    { chapter, text }
                },
                null, options)
        {
        }

        /// <summary>
        /// 表の一つのセルを再生します。
        /// </summary>
        public PlayParameter(PlaybackType type, FileListItem fileListItem,
            TableChapter chapter,
            Position2D cell,
            IOptionsMonitor<PlaybackOption> options)
            : this(type, fileListItem, chapter, new[] { cell }, options)
        {
        }

        /// <summary>
        /// 表の指定したセルを再生します。セルは<see cref="GetPlayCells"/>で返されます。
        /// </summary>
        public PlayParameter(PlaybackType type, FileListItem fileListItem,
            TableChapter chapter,
            IReadOnlyList<Position2D> cells,
            IOptionsMonitor<PlaybackOption> options)
            : this(type,
                new[] { fileListItem },
                new Dictionary<FileListItem, IReadOnlyList<IChapterLike>>
                {
                    {
                        fileListItem, new IChapterLike[] { chapter }
                    }
                },
                null,
                new Dictionary<TableChapter, IReadOnlyList<Position2D>>
                {
                    { chapter, cells }
                },
                options)
        {
        }

        /// <summary>
        /// Falls back to false without options, while the three reading flags below fall back to
        /// true. CurrentValue is read on each access, so a settings change shows up on the next
        /// read of any of these properties.
        /// </summary>
        public bool PlayTextByChapter => Options?.CurrentValue.PlayTextByChapter ?? false;

        public bool AutoSelectToReading => Options?.CurrentValue.AutoSelectToReading ?? true;

        public bool ScrollToReading => Options?.CurrentValue.ScrollToReading ?? true;

        public bool TrimReading => Options?.CurrentValue.TrimReading ?? true;

        /// <summary>
        /// <para>
        /// <see cref="FileListItem"/>のループ設定
        /// </para>
        /// <para>
        /// <see cref="LoopInFileList"/>は<see cref="PlaybackType"/>を見て既定値が設定される。
        /// </para>
        /// <para>
        /// <see cref="PlaybackOption.UseExpertLoopOption"/>が<see langword="true"/>の時はExpertモード用の設定が使用され、
        /// それ以外の時は<see cref="PlaybackType"/>が以下の時にContextualLoopが使用される。
        /// </para>
        /// <list type="bullet">
        /// <item><see cref="PlaybackType.Auto"/></item>
        /// <item><see cref="PlaybackType.FileListSingle"/></item>
        /// <item><see cref="PlaybackType.FileListFrom"/></item>
        /// <item><see cref="PlaybackType.FileListChecked"/></item>
        /// </list>
        /// </summary>
        public bool LoopInFileList
        {
            // The checks run in a fixed order. The selected-loop type wins over everything, then a
            // missing monitor gives false, then expert mode returns the stored flag, and only
            // after that does the type decide whether ContextualLoop applies.
            get
            {
                // TextEditorSelectedLoop loops even when no options were supplied, because this
                // test comes before the null check.
                if (Type == PlaybackType.TextEditorSelectedLoop)
                {
                    return true;
                }

                if (Options == null)
                {
                    return false;
                }

                // In expert mode the playback type is ignored, and the stored LoopInFileList value
                // is returned for every type except TextEditorSelectedLoop.
                if (Options.CurrentValue.UseExpertLoopOption)
                {
                    return Options.CurrentValue.LoopInFileList;
                }

                // Example: Type FileListFrom with ContextualLoop true and expert mode off gives
                // true, while ChapterSelectorPlay falls to the discard arm and gives false
                // whatever ContextualLoop holds.
                return Type switch
                {
                    PlaybackType.Auto => Options.CurrentValue.ContextualLoop,
                    PlaybackType.FileListSingle => Options.CurrentValue.ContextualLoop,
                    PlaybackType.FileListFrom => Options.CurrentValue.ContextualLoop,
                    PlaybackType.FileListChecked => Options.CurrentValue.ContextualLoop,
                    _ => false
                };
            }
        }

        /// <summary>
        /// <para>
        /// <see cref="PlaybackOption.UseExpertLoopOption"/>が<see langword="true"/>の時はExpertモード用の設定が使用され、
        /// それ以外の時は<see cref="PlaybackType"/>が以下の時にContextualLoopが使用される。
        /// </para>
        /// <list type="bullet">
        /// <item><see cref="PlaybackType.ChapterSelectorPlay"/></item>
        /// <item><see cref="PlaybackType.ChapterSelectorChecked"/></item>
        /// <item><see cref="PlaybackType.TableSelectorPlay"/></item>
        /// <item><see cref="PlaybackType.TableSelectorChecked"/></item>
        /// </list>
        ///
        /// <para>
        /// <see cref="LoopInChapterList"/>は<see cref="PlaybackType"/>を見て既定値が設定される。
        /// </para>
        /// </summary>
        public bool LoopInChapterList
        {
            // Follows the same order as LoopInFileList, but reads LoopInChapterList in expert mode
            // and applies ContextualLoop to the chapter and table selector types instead of the
            // file list types.
            get
            {
                if (Type == PlaybackType.TextEditorSelectedLoop)
                {
                    return true;
                }

                if (Options == null)
                {
                    return false;
                }

                if (Options.CurrentValue.UseExpertLoopOption)
                {
                    return Options.CurrentValue.LoopInChapterList;
                }

                // Example: ChapterSelectorChecked with ContextualLoop true gives true, while
                // FileListFrom gives false here, although the same settings make LoopInFileList
                // true for it.
                return Type switch
                {
                    PlaybackType.ChapterSelectorPlay => Options.CurrentValue.ContextualLoop,
                    PlaybackType.ChapterSelectorChecked => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TableSelectorPlay => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TableSelectorChecked => Options.CurrentValue.ContextualLoop,
                    _ => false
                };
            }
        }

        /// <summary>
        /// <para>
        /// <see cref="PlaybackOption.UseExpertLoopOption"/>が<see langword="true"/>の時はExpertモード用の設定が使用される。
        /// </para>
        /// <para>
        /// <see cref="LoopInReadings"/>は<see cref="PlaybackType"/>を見て既定値が設定される。
        /// </para>
        /// </summary>
        public bool LoopInReadings
        {
            // Uses the same ordering again, with LoopInReadings returned in expert mode. Auto
            // appears both in this switch and in the file list switch, so with ContextualLoop on
            // and expert mode off, both LoopInReadings and LoopInFileList report true for Auto.
            get
            {
                if (Type == PlaybackType.TextEditorSelectedLoop)
                {
                    return true;
                }

                if (Options == null)
                {
                    return false;
                }

                if (Options.CurrentValue.UseExpertLoopOption)
                {
                    return Options.CurrentValue.LoopInReadings;
                }

                // Covers the text editor and table editor types. Selector types and file list
                // types other than Auto fall to false.
                return Type switch
                {
                    PlaybackType.Auto => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TextEditorPlay => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TextEditorAfterCaret => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TextEditorSelected => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TextEditorSelectedLoop => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TableEditorPlay => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TableEditorPlayCell => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TableEditorPlayFromCell => Options.CurrentValue.ContextualLoop,
                    PlaybackType.TableEditorPlaySelectedCell => Options.CurrentValue.ContextualLoop,
                    _ => false
                };
            }
        }

        /// <summary>
        /// Without options, each table setting below is the enum's zero value.
        /// </summary>
        public TableOrientationPriority TableOrientationPriority =>
            Options?.CurrentValue.TableOrientationPriority ?? default;

        public TableHorizontalOrientation TableHorizontalOrientation =>
            Options?.CurrentValue.TableHorizontalOrientation ?? default;

        public TableVerticalOrientation TableVerticalOrientation =>
            Options?.CurrentValue.TableVerticalOrientation ?? default;

        public Position2DMoveStrategy TableFreeMoveMode => Options?.CurrentValue.TableFreeMoveMode ?? default;

        /// <summary>
        /// 再生範囲外に出られるかを判定する。<br/>
        /// 途切れなく再生のような感じで外に出す場合にはtrueを返してください。
        /// </summary>
        public bool AllowExitRange =>
            Type switch
            {
                PlaybackType.Unknown => false,
                PlaybackType.Auto => true,
                PlaybackType.FileListSingle => false,
                PlaybackType.FileListFrom => false,
                PlaybackType.FileListChecked => false,
                PlaybackType.ChapterSelectorPlay => false,
                PlaybackType.ChapterSelectorChecked => false,
                PlaybackType.TableSelectorPlay => false,
                PlaybackType.TableSelectorChecked => false,
                PlaybackType.TextEditorPlay => false,
                PlaybackType.TextEditorAfterCaret => false,
                PlaybackType.TextEditorSelected => false,
                PlaybackType.TextEditorSelectedLoop => false,
                PlaybackType.TableEditorPlay => false,
                PlaybackType.TableEditorPlayCell => false,
                PlaybackType.TableEditorPlayFromCell => false,
                PlaybackType.TableEditorPlaySelectedCell => false,
                _ => false
            };

        /// <summary>
        /// <para>
        /// ファイル単位の再生の時に、
        /// </para>
        /// <para>
        /// ファイル毎の章立設定に置き換える<see cref="IReadOnlyList{IChapterLike}"/>を返す
        /// </para>
        /// </summary>
        /// <param name="fileListItem">再生対象となるファイル</param>
        public IReadOnlyList<IChapterLike>? GetChapters(FileListItem fileListItem) =>
            Chapters?.GetValueOrDefault(fileListItem) is { } chapters ? chapters : null;

        /// <summary>
        /// Looks up the part of a text chapter to play. The result is null both when no text ranges
        /// were given and when this chapter has no entry, so a caller cannot tell those two cases
        /// apart.
        /// </summary>
        public StringSegment? GetPlayTextRange(TextChapter chapter)
        {
            if (Text == null)
            {
                // The default for a nullable StringSegment is null, not an empty segment.
                return default;
            }

            // The lookup uses the dictionary's own key comparison for TextChapter. The text-range
            // constructor adds exactly one entry, so a different chapter object misses here.
            if (Text.TryGetValue(chapter, out var range))
            {
                return range;
            }

            return default;
        }

        /// <summary>
        /// Returns the cells for this table chapter, or null when Table is null or has no entry.
        /// The single-cell constructor stores its cell as a one-element array, so that form yields
        /// a list of length one.
        /// </summary>
        public IReadOnlyList<Position2D>? GetPlayCells(TableChapter chapter) =>
            Table?.GetValueOrDefault(chapter) is { } cells ? cells : null;
    }
}
