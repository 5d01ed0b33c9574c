/*
 * Identifies a chapter by type, source document, name and index so that a saved play position can
 * find it again in a document. GetChapter returns null unless the stored origin equals the
 * document's origin, then resolves the index. ToString and ToShortString render the hint for
 * display, and TypeString throws for any chapter type other than Text or Table.
 */
using System.Text.Json.Serialization;
using Cydevex.Documents.DataModel;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Extensions.IO;

namespace Cydevex.JukeDoX4.Playback.PositionSaving;

/// <summary>
/// 文書保存位置を作り直すためのヒント
/// </summary>
[JsonConverter(typeof(ChapterHintJsonConverter))]
public sealed record ChapterHint(
    ChapterType Type,
    DocumentOrigin File,
    string Name,
    int Index)
{
    /// <summary>
    /// タイプ名文字列を取得する
    /// </summary>
    [JsonIgnore]
    public string TypeString => this.Type switch
    {
        ChapterType.Text => "見出し",
        ChapterType.Table => "テーブル",
        _ => throw new ArgumentOutOfRangeException()
    };

    /// <summary>
    /// 基本的な情報を文字列化する
    /// </summary>
    /// <returns>文字列</returns>
    public override string ToString()
    {
        return $"{this.TypeString} {this.Index} \"{this.Name}\" @ {this.File}";
    }

    public string ToShortString()
    {
        if (this.Index == -1)
        {
            return "全体";
        }
        
        return $"{this.TypeString} {this.Index} {this.Name}";
    }
    /// <summary>
    /// 章を返す
    /// </summary>
    public IChapterLike? GetChapter(IDocumentData documentData)
    {
        if (!documentData.DocumentOrigin.Equals(this.File)) return null;

        // An index of -1 selects the document's AllChapter. Any other out-of-range index gives
        // null through ElementAtOrDefault, e.g. index 5 in a document with three chapters.
        if (this.Index == -1)
        {
            return documentData.AllChapter;
        }

        var item = documentData.Chapters.ElementAtOrDefault(this.Index);
        if (item == null)
        {
            return null;
        }

        return item;
    }
}
