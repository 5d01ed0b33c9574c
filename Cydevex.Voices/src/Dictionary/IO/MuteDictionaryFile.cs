/*
 * Reads an XML word list of the form mute, entries, entry and turns the text of each entry element
 * into a MuteEntry whose other two arguments are null. A blank path, a missing file or empty
 * content gives an empty list. Malformed XML throws from XDocument.Parse. The class can only read,
 * not write.
 */
using System.Xml.Linq;

using Cydevex.Extensions.IO;
using Cydevex.Voices.Dictionary.Import;
using Cydevex.Voices.Dictionary.Mute;

namespace Cydevex.Voices.Dictionary.IO;

public sealed class MuteDictionaryFile :
    IDictionaryFileReader
{
    public async ValueTask<IReadOnlyList<IImportableDictionaryEntry>> ReadAsync(string file, CancellationToken cancellationToken)
    {
        var content = await LoadText(file, cancellationToken);

        if (content is null)
            return [];

        if (string.IsNullOrEmpty(content))
            return [];

        var doc = XDocument.Parse(content);

        return [.. Parse(doc)];
    }

    private static async ValueTask<string?> LoadText(string filePath, CancellationToken token)
    {
        if (string.IsNullOrWhiteSpace(filePath))
            return null;

        if (!File.Exists(filePath))
            return null;

        await using var fs = File.OpenRead(filePath);
        return await fs.ReadAsTextAsync(token);
    }

    private static IEnumerable<IImportableDictionaryEntry> Parse(XDocument doc)
        => from e in doc.Root?.Elements(DocumentFormat.Entries) ?? Enumerable.Empty<XElement>()
            from entry in e.Elements(DocumentFormat.Entry)
            select new MuteEntry(entry.Value, null, null);

    /// <summary>
    /// All names are in no namespace, so elements under a default xmlns would not match and would
    /// yield no entries.
    /// </summary>
    private static class DocumentFormat
    {
        static DocumentFormat()
        {
            NameSpace = XNamespace.None;
            Root = NameSpace.GetName("mute");
            Entries = NameSpace.GetName("entries");
            Entry = NameSpace.GetName("entry");
        }

        public static XNamespace NameSpace { get; }

        public static XName Root { get; }
        public static XName Entries { get; }
        public static XName Entry { get; }
    }
}
