/*
 * Concatenates the content elements of several documents into one flat array, recording for each
 * document's absolute path the index range its elements occupy, so All can be sliced per document.
 */
using AngleSharp.Dom;

using Cydevex.Documents.EPUB2.Book;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

namespace Cydevex.Documents.EPUB2.Content;

public sealed record ContentElementCollection
{
    private readonly Dictionary<string, Range> _cache = new Dictionary<string, Range>();

    public ContentElementCollection(IEpub2ContentDocument[] contents) {
        var elements = new List<IElement>(contents.Length * 200);
        foreach (var document in contents) {
            var path = document.BaseUri.AbsolutePath;

            var begin = elements.Count;
            elements.AddRange(document.AllContentElements());
            var end = elements.Count;

            // Dictionary.Add throws on a repeated path. Documents with 3 and then 5 elements get
            // 0..3 and 3..8.
            _cache.Add(path, begin..end);
        }
        this.All = elements.ToArray();
    }

    public ReadOnlyMemory<IElement> All { get; }

    public Range Document(string absolutePath) {
        if (_cache.ContainsKey(absolutePath)) return _cache[absolutePath];
        // Unknown paths give the empty range 0..0.
        return 0..0;
    }

}
