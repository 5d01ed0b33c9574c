/*
 * Disposable package that exposes the EPUB 3 books it contains.
 */
using Cydevex.Documents.EPUB3.Book;

namespace Cydevex.Documents.EPUB3.Package;

public interface IEpub3Package : IDisposable
{
    IEpub3Book[] Books { get; }
}
