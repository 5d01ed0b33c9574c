/*
 * Turns an NCX stream into an NcxDocument by finding the docTitle, docAuthor, navMap, pageList and
 * navList elements and passing each one to its own type's Parse method.
 */
using AngleSharp.Dom;
using AngleSharp.Xml.Dom;
using AngleSharp.Xml.Parser;

namespace Cydevex.Documents.NCX;

public static class Ncx
{
    public static NcxDocument Parse(IXmlParser parser, Stream stream, Uri baseUri)
    {
        IXmlDocument document = parser.ParseDocument(stream);
        // The base URL is set first so that the media parsers can resolve relative src attributes
        // through each element's BaseUri.
        if (document is AngleSharp.Dom.Document domDocument)
        {
            domDocument.BaseUrl = new AngleSharp.Dom.Url(baseUri.AbsoluteUri);
        }

        IHtmlCollection<IElement> docTitles = document.GetElementsByTagName("docTitle");
        IHtmlCollection<IElement> docAuthors = document.GetElementsByTagName("docAuthor");

        // First throws when docTitle or navMap is absent, while pageList is optional and navList
        // may be empty.
        NcxDocTitle nav = NcxDocTitle.Parse(docTitles.First());
        NcxDocAuthor[] auth = docAuthors.Select(a => NcxDocAuthor.Parse(a)).ToArray()!;

        NcxNavMap?   navMap   = NcxNavMap.Parse(document.GetElementsByTagName("navMap").First());
        IElement?    tPageList = document.GetElementsByTagName("pageList").FirstOrDefault();
        NcxPageList? pageList  = tPageList is not null ? NcxPageList.Parse(tPageList) : null;
        NcxNavList[] navList = document.GetElementsByTagName("navList").Select(e => NcxNavList.Parse(e))!
                                       .ToArray();


        return new NcxDocument(nav, auth, navMap, pageList, navList);
    }

}
