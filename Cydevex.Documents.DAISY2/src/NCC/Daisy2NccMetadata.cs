using Cydevex.Documents.DataModel.Metadata;

namespace Cydevex.Documents.DAISY2.NCC;

/// <summary>
/// NCCドキュメントの &lt;meta/&gt; に書かれるメタデータを表すenumです。
/// </summary>
public enum Daisy2NccMetadata
{
    /// <summary>
    /// 著者
    /// </summary>
    [DocumentMetadata("dc:creator", MetadataAvailability.Mandatory, "出版物の著者")]
    DtbCreator,

    /// <summary>
    /// 作成日
    /// </summary>
    [DocumentMetadata("dc:date", MetadataAvailability.Mandatory, "DTBの作成日")]
    DtbDate,

    /// <summary>
    /// 形式; "Daisy 2.02"
    /// </summary>
    [DocumentMetadata("dc:format", MetadataAvailability.Mandatory, "DAISY DTB形式のコード; \"Daisy 2.02\"")]
    DtbFormat,

    /// <summary>
    /// 識別子
    /// </summary>
    [DocumentMetadata("dc:identifier", MetadataAvailability.Mandatory, "（出版組織やグループにとってユニークな）DAISY出版物の識別子")]
    DtbIdentifier,

    /// <summary>
    /// 言語
    /// </summary>
    [DocumentMetadata("dc:language", MetadataAvailability.Mandatory, "出版物の言語")]
    DtbLanguage,

    /// <summary>
    /// 出版者
    /// </summary>
    [DocumentMetadata("dc:publisher", MetadataAvailability.Mandatory, "DTBの出版者")]
    DtbPublisher,

    /// <summary>
    /// タイトル
    /// </summary>
    [DocumentMetadata("dc:title", MetadataAvailability.Mandatory, "DTBや出版物のタイトル")]
    DtbTitle,

    /// <summary>
    /// 文字コード
    /// </summary>
    [DocumentMetadata("ncc:charset", MetadataAvailability.Mandatory, "NCCドキュメントの文字コード")]
    Charset,

    /// <summary>
    /// 生成ソフトウェア
    /// </summary>
    [DocumentMetadata("ncc:generator", MetadataAvailability.Mandatory, "NCCドキュメントを生成したソフトウェアの名前とバージョン")]
    Generator,

    /// <summary>
    /// 前付けのページ数
    /// </summary>
    [DocumentMetadata("ncc:pageFront", MetadataAvailability.Mandatory, "前付けのページ数")]
    PageFront,

    /// <summary>
    /// 本文のページ数
    /// </summary>
    [DocumentMetadata("ncc:pageNormal", MetadataAvailability.Mandatory, "本文のページ数")]
    PageNormal,

    /// <summary>
    /// 特殊なページの数
    /// </summary>
    [DocumentMetadata("ncc:pageSpecial", MetadataAvailability.Mandatory, "特殊なページの数")]
    PageSpecial,

    /// <summary>
    /// 目次項目の数
    /// </summary>
    [DocumentMetadata("ncc:tocItems", MetadataAvailability.Mandatory, "NCCドキュメントの見出しとページの数")]
    TocItems,

    /// <summary>
    /// 再生時間の合計
    /// </summary>
    [DocumentMetadata("ncc:totalTime", MetadataAvailability.Mandatory, "DTBの再生時間の合計")]
    TotalTime,
}
