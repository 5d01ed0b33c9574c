using Reactive.Bindings;
using Cydevex.Documents.DataModel.Chapter;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Extensions.IO;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Documents.DataModel
{
    /// <summary>
    /// 文書データを表します。
    /// </summary>
    public interface IDocumentData : IDisposable
    {
        /// <summary>
        /// ファイルの出所を取得します。
        /// </summary>
        DocumentOrigin DocumentOrigin { get; }

        /// <summary>
        /// 名前を取得します。
        /// </summary>
        ReactivePropertySlim<string> Name { get; }

        /// <summary>
        /// メタデータを取得します。
        /// </summary>
        IDocumentDataMetadataCollection Metadata { get; }

        /// <summary>
        /// ルビを取得します。
        /// </summary>
        IDocumentDataRubyCollection Rubies { get; }

        /// <summary>
        /// 章を取得します。
        /// </summary>
        IReadOnlyList<IChapterLike> Chapters { get; }

        /// <summary>
        /// 章が一個しか含まれていないかどうかを判定します。
        /// </summary>
        [MemberNotNullWhen(true, nameof(OnlyChapter))]
        bool HasOnlyOneChapter { get; }

        /// <summary>
        /// 文書をまとめた章を含んでいるかどうかを判定します。
        /// </summary>
        [MemberNotNullWhen(true, nameof(AllChapter))]
        bool HasAllChapter { get; }

        /// <summary>
        /// このドキュメント中に章がただ一つしかない場合にその章を取得します。
        /// </summary>
        IChapterLike? OnlyChapter { get; }

        /// <summary>
        /// 文書をまとめた章を取得します。
        /// </summary>
        IChapterLike? AllChapter { get; }

        /// <summary>
        /// 変更されているかどうかを取得します。
        /// </summary>
        ReadOnlyReactivePropertySlim<bool> Modified { get; }

        /// <summary>
        /// 保存されたことを表します。
        /// </summary>
        void Saved();

        /// <summary>
        /// 初期のデータを取得します。
        /// </summary>
        /// <remarks>コレクションの要素の末尾は末尾の改行(LF)を含みません。</remarks>
        IReadOnlyList<string> InitialData { get; }

        /// <summary>
        /// 変更後のデータを取得します。
        /// </summary>
        /// <remarks>コレクションの要素の末尾は末尾の改行(LF)を含みません。</remarks>
        IReadOnlyList<string> CurrentData { get; }
    }
}
