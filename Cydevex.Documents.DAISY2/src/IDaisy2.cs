/*
 * The common surface of an opened DAISY 2 book: parsed documents, heading groups, chapter text and
 * extraction. Disposal comes through IDisposable.
 */
using Cydevex.Documents.DAISY2.MasterSMIL;
using Cydevex.Documents.DAISY2.NCC;
using Cydevex.Documents.SMIL;

namespace Cydevex.Documents.DAISY2;

public interface IDaisy2 : IDisposable
{
    NccDocument NccDocument { get; }

    MasterSmilDocument? MasterSmilDocument { get; }

    SmilDocument[] SmilDocuments { get; }

    TextDocument[] TextDocuments { get; }

    /// <summary>
    /// Nccの見出し単位でグループ化された SmilItem を列挙します。
    /// </summary>
    /// <returns></returns>
    IEnumerable<GroupedSmil> GroupHeadingNavigation();

    /// <summary>
    /// 章別に結合されたデータを取得します。
    /// </summary>
    /// <returns></returns>
    IEnumerable<Daisy2Text> GetTextByChapter();

    /// <summary>
    /// Daisy2ドキュメントを指定先に展開します。
    /// </summary>
    /// <param name="directory"></param>
    /// <returns></returns>
    Task ExtractToDirectory(string directory);

    /// <summary>
    /// This default interface member reads the metadata from the NCC, so implementers do not have
    /// to supply it.
    /// </summary>
    IEnumerable<INccHeadChild> Metadata => NccDocument.Metadata;
}
