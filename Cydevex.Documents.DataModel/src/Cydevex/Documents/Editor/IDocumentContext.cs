using Reactive.Bindings;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.Collections.ObjectModel;
using Microsoft.Extensions.Primitives;
using Cydevex.Extensions.Collections.Table;
using Cydevex.Extensions.Collections.Bidimensional;
using System.Collections.Generic;

namespace Cydevex.Documents.Editor
{
    /// <summary>
    /// 文書の表現場面を表します。
    /// </summary>
    public interface IDocumentContext
    {
        /// <summary>
        /// 選択されている文書を取得します。
        /// </summary>
        IReadOnlyReactiveProperty<IDocumentData?> SelectedDocument { get; }

        /// <summary>
        /// 選択されている章を取得します。
        /// </summary>
        IReactiveProperty<IChapterLike?> SelectedChapter { get; }
    }

    /// <summary>
    /// 文書エディタを表します。
    /// </summary>
    public interface IDocumentEditor
    {
        /// <summary>
        /// エディタ部分に表示するオブジェクト名を取得します。
        /// </summary>
        IReadOnlyReactiveProperty<string?> SelectedEditor { get; }

        /// <summary>
        /// 章リストを決める部分を操作対象に設定するオブジェクト名を取得します。
        /// </summary>
        IReadOnlyReactiveProperty<string?> SelectedSelector { get; }
    }

    /// <summary>
    /// 文章の表現場面を表します。
    /// </summary>
    public interface ITableDocumentContext : IDocumentContext
    {
        /// <summary>
        /// 表データのリストを取得します。
        /// </summary>
        IObservableList<TableChapter> TableChapters { get; }

        /// <summary>
        /// チェックされている表データのリストを取得します。
        /// </summary>
        IReadonlyObservableList<TableChapter> CheckedTableChapters { get; }

        /// <summary>
        /// 選択されている表データを取得します。
        /// </summary>
        IReactiveProperty<TableChapter?> SelectedTableChapter { get; }

        /// <summary>
        /// 表データの行を取得します。
        /// </summary>
        IReadOnlyReactiveProperty<ObservableRowCollection?> Rows { get; }

        /// <summary>
        /// 選択されている場所を取得します。
        /// </summary>
        IReactiveProperty<IReadOnlyList<Position2D>?> SelectedPositions { get; }

        /// <summary>
        /// 現在の場所を取得します。
        /// </summary>
        IReactiveProperty<Position2D> CurrentPosition { get; }

        /// <summary>
        /// ファイルに格納されているテキストを取得します。
        /// </summary>
        IReadOnlyReactiveProperty<string?> Text { get; }

        /// <summary>
        /// 選択されている場所の後ろに始まるテキストを取得します。
        /// </summary>
        IReadOnlyReactiveProperty<StringSegment> AfterCaret { get; }

        /// <summary>
        /// 選択されているテキストを取得します。
        /// </summary>
        IReadOnlyReactiveProperty<StringSegment> SelectedText { get; }

        /// <summary>
        /// ファイルに格納されているテキストを出力します。
        /// </summary>
        void UpdateText(string text);

        /// <summary>
        /// 選択されているテキストをファイルに格納されているテキスト中に出力します。
        /// </summary>
        void UpdateSelectedText(string text);

        /// <summary>
        /// 表データの選択を試みます。
        /// </summary>
        /// <param name="table">表データを指定します。</param>
        void TrySelect(TableChapter table);

        /// <summary>
        /// 選択状態を設定します。
        /// </summary>
        /// <param name="position">設定する場所を指定します。</param>
        void SetHighlight(Position2D position);

        /// <summary>
        /// 選択状態をリセットします。
        /// </summary>
        void ResetHighlight();

        /// <summary>
        /// 指定した位置にフォーカスを当てます。
        /// </summary>
        void MoveTo(Position2D position2D);
    }

    /// <summary>
    /// 文書の表現場面を表します。
    /// </summary>
    public interface ITextDocumentContext : IDocumentContext
    {
        /// <summary>
        /// テキストデータのリストを取得します。
        /// </summary>
        IObservableList<TextChapter> TextChapters { get; }

        /// <summary>
        /// 選択されているテキストデータを取得します。
        /// </summary>
        IReactiveProperty<TextChapter?> SelectedTextChapter { get; }

        /// <summary>
        /// チェックされているテキストデータのリストを取得します。
        /// </summary>
        IReadonlyObservableList<TextChapter> CheckedTextChapters { get; }

        /// <summary>
        /// ファイルに格納されているテキストを取得します。
        /// </summary>
        IReadOnlyReactiveProperty<string?> Text { get; }

        /// <summary>
        /// 選択されている場所の後ろに始まるテキストを取得します。
        /// </summary>
        IReadOnlyReactiveProperty<StringSegment> AfterCaret { get; }

        /// <summary>
        /// 選択されているテキストを取得します。
        /// </summary>
        IReadOnlyReactiveProperty<StringSegment> SelectedText { get; }

        /// <summary>
        /// ファイルに格納されているテキストを出力します。
        /// </summary>
        void UpdateText(string text);

        /// <summary>
        /// 選択されているテキストをファイルに格納されているテキスト中に出力します。
        /// </summary>
        void UpdateSelectedText(string text);

        /// <summary>
        /// テキストデータの選択を試みます。
        /// </summary>
        void TrySelect(TextChapter chapter);

        /// <summary>
        /// 選択状態を設定します。
        /// </summary>
        /// <param name="position">設定する場所を指定します。</param>
        void SetHighlight(StringSegment position);

        /// <summary>
        /// 選択状態をリセットします。
        /// </summary>
        void ResetHighlight();

        /// <summary>
        /// 指定した位置にフォーカスを当てます。
        /// </summary>
        void MoveTo(StringSegment stringSegment);
    }
}
