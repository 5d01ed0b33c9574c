/*
 * Offers path checks for .pptx files (extension, OLE compound-file detection, password
 * verification) and extension methods on an open PresentationDocument; the path checks catch every
 * exception, log it and return false.
 */
using DocumentFormat.OpenXml.Packaging;
using Microsoft.Extensions.Logging;
using Cydevex.Documents.DataModel.Metadata;
using Cydevex.Documents.DataModel.Ruby;
using Cydevex.Documents.OpenXml;
using Cydevex.Extensions.Logging;

namespace Cydevex.Documents.Pptx;
public static class PptxApi
{
    private static readonly ILogger Logger = LogManager.CreateLogger(nameof(PptxApi));

    public static bool IsSupported(string path)
    {
        string extension = Path.GetExtension(path);
        // The comparison ignores case, so "Deck.PPTX" also returns true.
        return StringComparer.InvariantCultureIgnoreCase.Equals(extension, ".pptx");
    }
    public static bool IsEncrypted(string path)
    {
        try
        {
            // Here a file counts as encrypted when it is stored as an OLE compound file rather
            // than as a plain package.
            return OpenXmlDocument.IsOleCfs(path);
        }
        catch (Exception ex)
        {
            Logger.OnDebug()?.LogDebug(ex, "{0}", CallerInfo.Here());
            return false;
        }
    }

    public static bool VerifyPassword(string path, string password)
    {
        try
        {
            // A file that is not an OLE compound file returns false without the password being
            // checked.
            if (OpenXmlDocument.IsOleCfs(path))
            {
                return OpenXmlDocument.VerifyPassword(path, password);
            }
            return false;
        }
        catch (Exception ex)
        {
            Logger.OnError()?.LogError(ex, "{0}", CallerInfo.Here());
            return false;
        }
    }

    public static IEnumerable<IMetadata> GetMetaData(this PresentationDocument document)
    {
        // ToArray reads the properties once, up front; a document with no core properties part
        // yields an empty sequence.
        return document.CoreFilePropertiesPart?.ReadProperties().ToArray()
            ?? Enumerable.Empty<IMetadata>();
    }

    public static IEnumerable<IRuby> GetRubies(this PresentationDocument document)
    {
        return Enumerable.Empty<IRuby>();
    }
}
