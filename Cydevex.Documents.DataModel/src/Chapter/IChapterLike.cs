using System;
using System.Text.Json.Serialization;
using Reactive.Bindings;

namespace Cydevex.Documents.DataModel.Chapter
{
    /// <summary>
    /// 章の種類を表します。
    /// </summary>
    [JsonConverter(typeof(JsonStringEnumConverter))]
    public enum ChapterType
    {
        /// <summary>
        /// テキストファイル形式。
        /// </summary>
        Text,

        /// <summary>
        /// Excel形式。
        /// </summary>
        Table,
    }

    /// <summary>
    /// 章を表します。
    /// </summary>
    public interface IChapterLike
    {
        /// <summary>
        /// 種類を取得します。
        /// </summary>
        ChapterType Type { get; }

        /// <summary>
        /// 章が属する文書を取得します。
        /// </summary>
        IDocumentData Document { get; }

        /// <summary>
        /// 章の名前を取得します。
        /// </summary>
        ReactivePropertySlim<string> Name { get; }

        /// <summary>
        /// 選択されているかどうかを取得します。
        /// </summary>
        ReactivePropertySlim<bool> Selected { get; }
    }
}
