/*
 * Holds the meta entries of a Master SMIL head. Five known names (dc:title, dc:identifier,
 * dc:format, ncc:generator, ncc:timeInThisSmil) go into dedicated properties, and every other meta
 * becomes a SmilMetadata item in the collection itself. ToXml writes the dedicated properties
 * first, in a fixed order, then the remaining items in stored order. The enum below lists the same
 * five names with their availability.
 */
using Cydevex.Documents.SMIL;
using AngleSharp.Dom;
using System.Xml.Linq;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Extensions.Text;
using System.Text.Json.Serialization;

namespace Cydevex.Documents.DAISY2.MasterSMIL;

/// <summary>
/// Master SMIL の `meta` 要素のコレクションを表すクラスです。 
/// </summary>
public sealed class MasterSmilMetadataCollection : System.Collections.ObjectModel.Collection<SmilMetadata>
{
    /// <summary>
    /// DAISY DTB の形式は "Daisy 2.02" 固定です。
    /// </summary>
    public string DcFormat { get; set; } = "Daisy 2.02";
    /// <summary>
    /// Collection&lt;T&gt; wraps the given list instead of copying it, so later changes to that
    /// list show through this collection.
    /// </summary>
    public MasterSmilMetadataCollection(IList<SmilMetadata> list) : base(list)
    {
    }
    public MasterSmilMetadataCollection()
    {
    }

    /// <summary>
    /// Master SMILドキュメントのタイトル
    /// </summary>
    public string? DcTitle { get; set; }

    /// <summary>
    /// ドキュメントの識別子
    /// </summary>
    public string? DcIdentifier { get; set; }

    /// <summary>
    /// DAISY DTBを生成したソフトウェアの情報
    /// </summary>
    public string? NccGenerator { get; set; }

    /// <summary>
    /// <body/> に含まれるSMIL時間の合計
    /// </summary>
    public string? NccTimeInThisSmil { get; set; }

    /// <summary>
    /// A null head returns an empty collection whose DcFormat still holds the "Daisy 2.02" default.
    /// </summary>
    public static MasterSmilMetadataCollection Parse(IElement? headElement)
    {
        var collection = new MasterSmilMetadataCollection();
        if (headElement is not null)
        {
            foreach (var meta in headElement.GetElementsByTagName("meta"))
            {
                // Name matching is exact and case sensitive, and a meta without a name attribute
                // falls through to the generic branch. When a known name appears twice, the later
                // element overwrites the earlier value.
                if (meta.GetAttribute("name") == "dc:title")
                {
                    // A missing content attribute is stored as an empty string rather than null,
                    // and ToXml then leaves that entry out.
                    collection.DcTitle = meta.GetAttribute("content") ?? "";
                }
                else if (meta.GetAttribute("name") == "dc:identifier")
                {
                    collection.DcIdentifier = meta.GetAttribute("content") ?? "";
                }
                else if (meta.GetAttribute("name") == "dc:format")
                {
                    // A dc:format element replaces the default even when it is empty. For example,
                    // a meta named dc:format with no content sets DcFormat to "", and ToXml then
                    // writes no dc:format at all.
                    collection.DcFormat = meta.GetAttribute("content") ?? "";
                }
                else if (meta.GetAttribute("name") == "ncc:generator")
                {
                    collection.NccGenerator = meta.GetAttribute("content") ?? "";
                }
                else if (meta.GetAttribute("name") == "ncc:timeInThisSmil")
                {
                    collection.NccTimeInThisSmil = meta.GetAttribute("content") ?? "";
                }
                else
                {
                    // Unknown names are kept, not dropped, and are parsed under DAISY 2 rules so
                    // that ToXml can write them back.
                    collection.Add(SmilMetadata.Parse(meta, SmilCompatibility.Daisy2));
                }
            }
        }
        return collection;
    }

    /// <summary>
    /// MasterSmilMetadataCollection を XML の要素リストに変換するメソッドです。
    /// </summary>
    public IEnumerable<XElement> ToXml()
    {
        // Each dedicated property is written only when it is not null and IsNotNullOrWhiteSpace
        // holds for it.
        if (DcTitle is not null && DcTitle.IsNotNullOrWhiteSpace())
        {
            yield return new XElement("meta",
                new XAttribute("name", "dc:title"),
                new XAttribute("content", DcTitle));
        }

        if (DcIdentifier is not null && DcIdentifier.IsNotNullOrWhiteSpace())
        {
            yield return new XElement("meta",
                new XAttribute("name", "dc:identifier"),
                new XAttribute("content", DcIdentifier));
        }

        if (DcFormat is not null && DcFormat.IsNotNullOrWhiteSpace())
        {
            yield return new XElement("meta",
                new XAttribute("name", "dc:format"),
                new XAttribute("content", DcFormat));
        }

        if (NccGenerator is not null && NccGenerator.IsNotNullOrWhiteSpace())
        {
            yield return new XElement("meta",
                new XAttribute("name", "ncc:generator"),
                new XAttribute("content", NccGenerator));
        }

        if (NccTimeInThisSmil is not null && NccTimeInThisSmil.IsNotNullOrWhiteSpace())
        {
            yield return new XElement("meta",
                new XAttribute("name", "ncc:timeInThisSmil"),
                new XAttribute("content", NccTimeInThisSmil));
        }

        // The generic items come after the fixed ones, so a round trip can reorder elements. For
        // example, a custom meta placed before dc:title in the input comes out after it.
        foreach (var smilMetadata in this)
        {
            yield return smilMetadata.ToXml(SmilCompatibility.Daisy2);
        }
    }
}

/// <summary>
/// Master SMIL Metadataを表すenumです。
/// </summary>
public enum MasterSmilMetadata
{
    /// <summary>
    /// DAISY DTBや出版物のタイトル
    /// </summary>
    [DocumentMetadata("dc:title", MetadataAvailability.Any, "DTBや出版物のタイトル")]
    Title,

    /// <summary>
    /// （出版組織やグループにとってユニークな）DAISY出版物の識別子
    /// </summary>
    [DocumentMetadata("dc:identifier", MetadataAvailability.Any, "（出版組織やグループにとってユニークな）DAISY出版物の識別子")]
    Uid,

    /// <summary>
    /// DAISY DTB形式のコード; "Daisy 2.02"
    /// </summary>
    [DocumentMetadata("dc:format", MetadataAvailability.Any, "DAISY DTB形式のコード; \"Daisy 2.02\"")]
    Format,

    /// <summary>
    /// NCCドキュメントを生成したソフトウェアの名前とバージョン
    /// </summary>
    [DocumentMetadata("ncc:generator", MetadataAvailability.Ncc, "NCCドキュメントを生成したソフトウェアの名前とバージョン")]
    Generator,

    /// <summary>
    /// Master SMILドキュメント内のSMIL時間の合計
    /// </summary>
    [DocumentMetadata("ncc:timeInThisSmil", MetadataAvailability.MasterSmil, "Master SMILドキュメント内のSMIL時間の合計")]
    TotalElapsedTime,
}
