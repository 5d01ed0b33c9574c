using System.Xml.Linq;

namespace Cydevex.Documents.DAISY2.NCC;

/// <summary>
/// NCCドキュメントの要素を XHTML の要素に変換できることを表します。
/// </summary>
public interface IXhtmlSerializer
{
    XElement ToXhtml();
}
