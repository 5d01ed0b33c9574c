/*
 * Reads and writes dictionary XML with a no-namespace root named translations, holding entry
 * elements that each carry from, to, from-language and to-language children. ReadXml loads the
 * document, parses each entry, drops the ones that fail parsing or ValidateImportingEntry, and
 * streams the rest. WriteXml builds the same shape from entries and writes it out.
 */
using System.Runtime.Serialization;
using System.Xml.Linq;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Azure.Dictionary;

[Logging("StaticLogger", "_logger")]
public static partial class AzureDictionaryXmlFile
{
    [IgnoreDataMember]
    private static readonly Microsoft.Extensions.Logging.ILogger StaticLogger = LogManager.CreateLogger(nameof(AzureDictionaryXmlFile));

    private static XName RootName { get; } = XNamespace.None.GetName("translations");
    private static XName EntryName { get; } = XNamespace.None.GetName("entry");
    private static XName FromName { get; } = XNamespace.None.GetName("from");
    private static XName ToName { get; } = XNamespace.None.GetName("to");
    private static XName FromLanguageName { get; } = XNamespace.None.GetName("from-language");
    private static XName ToLanguageName { get; } = XNamespace.None.GetName("to-language");

    public static IEnumerable<AzureTranslationEntry> ReadXml(string file)
    {
        // A null root covers both a load failure and a document whose root element is not
        // translations; either way nothing is yielded.
        var root = LoadXml(file);
        if (root is null)
        {
            yield break;
        }

        // Only direct entry children of the root are read, and any other elements are ignored.
        foreach (var element in root.Elements(EntryName))
        {
            var item = ParseElement(element);
            if (item is null)
            {
                continue;
            }

            if (!item.ValidateImportingEntry(out var definite))
            {
                continue;
            }

            yield return definite;
        }
    }

    private static AzureTranslationEntry? ParseElement(XElement element)
    {
        var tf = element.Element(FromName)?.Value;
        var tt = element.Element(ToName)?.Value;

        var tfl = element.Element(FromLanguageName)?.Value;
        var ttl = element.Element(ToLanguageName)?.Value;

        // Here a whitespace-only term is rejected on both sides, unlike the CSV reader, which
        // keeps whitespace-only targets.
        if (tf.IsNullOrWhiteSpace())
        {
            return null;
        }

        if (tt.IsNullOrWhiteSpace())
        {
            return null;
        }


        // A missing or blank language element is not a failure, since it becomes
        // KnownLanguageTags.All.
        var tfll = ParseLanguageTag(tfl);
        if (tfll is null)
        {
            return null;
        }

        var ttll = ParseLanguageTag(ttl);
        if (ttll is null)
        {
            return null;
        }

        return new AzureTranslationEntry(tf,
                                         tt,
                                         tfll,
                                         ttll);
    }

    /// <summary>
    /// Returns KnownLanguageTags.All for blank input and null when the parsed tag has a blank
    /// language code. ParseElement treats null as a reason to drop the entry.
    /// </summary>
    internal static LanguageTag ParseLanguageTag(string? value)
    {
        if (value.IsNullOrWhiteSpace())
        {
            return KnownLanguageTags.All;
        }

        var lt = LanguageTag.Parse(value);
        if (lt.Language.Code.IsNullOrWhiteSpace())
        {
            return null!;
        }

        return lt;
    }

    public static void WriteXml(IEnumerable<AzureTranslationEntry> replacements,
                                string                             file)
    {
        var root = new XElement(RootName);
        var doc  = new XDocument(root);
        foreach (var replacement in replacements)
        {
            var entry = new XElement(EntryName,
                                     new XElement(FromName, replacement.TranslateFrom),
                                     new XElement(ToName, replacement.TranslateTo),
                                     new XElement(FromLanguageName, replacement.TranslateFromLanguage.Value),
                                     new XElement(ToLanguageName, replacement.TranslateToLanguage.Value));
            root.Add(entry);
        }

        // File.Create replaces any existing file at this path.
        using var stream = File.Create(file);
        doc.Save(stream);
    }


    private static XElement? LoadXml(string file)
    {
        try
        {
            var document = XDocument.Load(file);
            return document.Element(RootName);
        }
        catch (Exception e)
        {
            // Every exception from loading is logged and swallowed, so a missing or malformed file
            // reads as an empty dictionary.
            StaticLogger.OnError()?.ZLogError(e, $"{e.Message}");
        }

        return null;
    }
}
