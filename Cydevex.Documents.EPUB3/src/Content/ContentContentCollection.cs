/*
 * Joins the per-document results of several HTML content documents into one array, All, and maps
 * each document's absolute URI path to its range there, so All[Document(path)] gives that
 * document's slice. One type collects text by id in the given ruby mode and the other collects
 * content elements, both in the same way.
 */
using System;
using System.Collections.Generic;
using AngleSharp.Dom;

namespace Cydevex.Documents.EPUB3.Content;

public sealed record ContentContentCollection
{
    private readonly Dictionary<string, Range> _cache = new();
    public ContentContentCollection(HtmlEpub3ContentDocument[] contents, Epub3RubyMode rubyMode)
    {
        List<TextById> textByIds = new(contents.Length * 200);
        foreach (HtmlEpub3ContentDocument document in contents)
        {
            string path = document.BaseUri.AbsolutePath;
            // Start and end are the list's count before and after adding, so a first document
            // yielding 3 entries gets 0..3 and a next one yielding 5 gets 3..8.
            int start = textByIds.Count;
            textByIds.AddRange(document.GetTextPerId(rubyMode));
            int end = textByIds.Count;
            // Dictionary.Add throws if two documents share the same path.
            _cache.Add(path, start..end);
        }

        All = textByIds.ToArray();
    }

    public ReadOnlyMemory<TextById> All { get; }

    public Range Document(string absolutePath)
    {
        if (_cache.ContainsKey(absolutePath))
            return _cache[absolutePath];
        // An unknown path yields the empty range 0..0 rather than an error.
        return 0..0;
    }
}

public sealed record ContentElementCollection
{
    private readonly Dictionary<string, Range> _cache = new();
    public ContentElementCollection(HtmlEpub3ContentDocument[] contents)
    {
        List<IElement> elements = new(contents.Length * 200);
        foreach (HtmlEpub3ContentDocument document in contents)
        {
            string path = document.BaseUri.AbsolutePath;
            int start = elements.Count;
            elements.AddRange(document.AllContentElements());
            int end = elements.Count;
            _cache.Add(path, start..end);
        }

        All = elements.ToArray();
    }

    public ReadOnlyMemory<IElement> All { get; }

    public Range Document(string absolutePath)
    {
        if (_cache.ContainsKey(absolutePath))
            return _cache[absolutePath];
        return 0..0;
    }
}
