/*
 * Defines the common surface of an opened DAISY 3 book: the parsed OPF, NCX and spine SMIL
 * documents, access to content files by URI, extraction, and text grouped by NCX heading. Metadata
 * defaults to the OPF metadata.
 */
using System.Threading.Tasks;
using AngleSharp.Xml.Dom;
using Cydevex.Documents.NCX;
using Cydevex.Documents.OPF;
using Cydevex.Documents.SMIL;

namespace Cydevex.Documents.DAISY3;

public interface IDaisy3
{
    public IEnumerable<OpfMetadata> Metadata => OpfDocument.Metadata;
    
    OpfDocument OpfDocument { get; }
    
    NcxDocument NcxDocument { get; }
    
    SmilDocument[] SmilDocuments { get; }
    
    public Task ExtractToDirectory(string directory);

    public Stream OpenDocument(Uri uri);
    
    public IXmlDocument OpenXml(Uri uri);
    
    string GetText(Uri uri);

    IEnumerable<GroupedSmil> GroupHeadingNavigation();

    IEnumerable<Daisy3Text> GetTextByChapter();
}
