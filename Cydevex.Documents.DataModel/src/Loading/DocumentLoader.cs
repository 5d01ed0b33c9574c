using System.Threading;
using System.Threading.Tasks;
using Cydevex.Extensions.IO;

namespace Cydevex.Documents.DataModel.Loading
{
    /// <summary>
    /// 文書データの読込イメージを表します。
    /// </summary>
    public static class DocumentLoader
    {
        /// <summary>
        /// 積極的に使用すべき読込イメージを取得します。
        /// </summary>
        public const int Preferred = (1 << 23);

        /// <summary>
        /// 普通に使用すべき読込イメージを取得します。
        /// </summary>
        public const int Normal = (1 << 22) + (1 << 21);

        /// <summary>
        /// 使用が想定できない読込イメージを取得します。
        /// </summary>
        /// <remarks>
        /// たとえば、別のイメージを自動的に選択できない場合などで使用します。
        /// </remarks>
        public const int Unlikely = (1 << 22);

        /// <summary>
        /// 使用されない読込イメージを取得します。
        /// </summary>
        public const int DoNotUse = (1 << 21);
    }

    /// <summary>
    /// 文書データを作成する機能を表します。
    /// </summary>
    public interface IDocumentCreator
    {
        /// <summary>
        /// 拡張子が扱えるかどうかを判定します。
        /// </summary>
        bool IsSupported(string extension);

        /// <summary>
        /// 文書データを作成します。
        /// </summary>
        ValueTask<DocumentOrigin> Create(string path, object content, CancellationToken cancellationToken);
    }

    /// <summary>
    /// 文書データを読み込む機能を表します。
    /// </summary>
    public interface IDocumentDataLoader
    {
        /// <summary>
        /// 文書データの互換性を取得します。
        /// </summary>
        /// <param name="path">ファイルパスを指定します。</param>
        ValueTask<DocumentDataCompatibilities> GetCompatibilityAsync(string path, CancellationToken cancellationToken);

        /// <summary>
        /// 文書データを読み込みます。
        /// </summary>
        ValueTask<IDocumentData> Load(DocumentOrigin origin, CancellationToken cancellationToken);
    }

    /// <summary>
    /// <see cref="IDocumentDataLoader"/>の振る舞いに対してユーザー操作を表します。
    /// </summary>
    public interface IPasswordUserInteraction
    {
        /// <summary>
        /// ユーザーにパスワードの入力を求めます。
        /// </summary>
        string GetPassword(string title, string description);
    }

    /// <summary>
    /// <see cref="IDocumentDataLoader"/>の振る舞いに対してユーザー操作を表します。
    /// </summary>
    public interface IRetryUserInteraction
    {
        /// <summary>
        /// ユーザーに再的できるかを求めます。
        /// </summary>
        bool Retry(string message);
    }
}
