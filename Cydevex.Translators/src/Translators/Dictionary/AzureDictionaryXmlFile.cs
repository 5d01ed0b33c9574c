/*
 * Reads and writes an XML dictionary with a translations root that holds entry elements, each with
 * from, to, from-language and to-language children. Reading logs and yields nothing when the file
 * fails to load, skips entries with blank text or an unusable language, and validates the rest.
 * Writing builds the whole document in memory and then saves it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using Cydevex.Extensions.Languages;
using Cydevex.Extensions.Logging;
using Cydevex.Extensions.Text;
using Cydevex.SourceGenerators.Logging;
using ZLogger;

namespace Cydevex.Translators.Dictionary;

/// <summary>
/// Azure 辞書XMLファイル
/// </summary>
[Logging("_logger")]
public static partial class AzureDictionaryXmlFile
{
    /// <summary>
    /// All names are in no namespace, so elements under a default namespace will not match.
    /// </summary>
    private static XName RootName { get; } = XNamespace.None.GetName("translations");

    private static XName EntryName { get; } = XNamespace.None.GetName("entry");

    private static XName FromName { get; } = XNamespace.None.GetName("from");

    private static XName ToName { get; } = XNamespace.None.GetName("to");

    private static XName FromLanguageName { get; } = XNamespace.None.GetName("from-language");

    private static XName ToLanguageName { get; } = XNamespace.None.GetName("to-language");

    /// <summary>
    /// A missing or blank language becomes KnownLanguageTags.All. A tag that parses to a blank
    /// language code returns null, and ParseElement drops that entry.
    /// </summary>
    internal static LanguageTag? ParseLanguage(string? value)
    {
        if (value.IsNullOrWhiteSpace())
        {
            return KnownLanguageTags.All;
        }

        var languageTag = LanguageTag.Parse(value);
        if (languageTag.Language.Code.IsNullOrWhiteSpace())
        {
            return null;
        }

        return languageTag;
    }

    /// <summary>
    /// XMLファイルを読み取る
    /// </summary>
    public static IEnumerable<AzureTranslationEntry> ReadXml(string file)
    {
        var root = LoadXml(file);
        if (root is null)
        {
            yield break;
        }

        // Only direct entry children of the root are read; other elements are ignored.
        foreach (var element in root.Elements(EntryName))
        {
            var entry = ParseElement(element);
            if (entry is not null)
            {
                if (entry.ValidateImportingEntry(out var entry2))
                {
                    yield return entry2;
                }
            }
        }
    }

    private static AzureTranslationEntry? ParseElement(XElement element)
    {
        // A missing child element gives null, which the blank checks below reject for the text
        // fields and ParseLanguage maps to All for the language fields.
        var from = element.Element(FromName)?.Value;
        var to = element.Element(ToName)?.Value;
        var languageFromText = element.Element(FromLanguageName)?.Value;
        var languageToText = element.Element(ToLanguageName)?.Value;

        if (from.IsNullOrWhiteSpace())
        {
            return null;
        }

        if (to.IsNullOrWhiteSpace())
        {
            return null;
        }

        var languageFrom = ParseLanguage(languageFromText);
        if (languageFrom is null)
        {
            return null;
        }

        var languageTo = ParseLanguage(languageToText);
        if (languageTo is null)
        {
            return null;
        }

        return new AzureTranslationEntry(from, to, languageFrom, languageTo);
    }

    /// <summary>
    /// XMLファイルを書き込む
    /// </summary>
    public static void WriteXml(IEnumerable<AzureTranslationEntry> replacements, string file)
    {
        var root = new XElement(RootName);
        var doc = new XDocument(root);

        foreach (var replacement in replacements)
        {
            var entryElement = new XElement(EntryName,
                new XElement(FromName, replacement.TranslateFrom),
                new XElement(ToName, replacement.TranslateTo),
                new XElement(FromLanguageName, replacement.TranslateFromLanguage.Value),
                new XElement(ToLanguageName, replacement.TranslateToLanguage.Value)
            );

            root.Add(entryElement);
        }

        // File.Create truncates an existing file before the document is saved.
        using var writer = File.Create(file);
        doc.Save(writer);
    }

    private static XElement? LoadXml(string file)
    {
        try
        {
            var doc = XDocument.Load(file);
            // A document whose root element is not translations returns null without logging, so
            // ReadXml yields nothing.
            var root = doc.Element(RootName);
            return root;
        }
        catch (Exception e)
        {
            _logger.OnError()?.ZLogError(e, $"{e.Message}");
            return null;
        }
    }
}
