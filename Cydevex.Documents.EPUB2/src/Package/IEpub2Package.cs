/*
 * Exposes the books contained in one EPUB 2 package.
 */
using Cydevex.Documents.EPUB2.Book;

namespace Cydevex.Documents.EPUB2.Package;

public interface IEpub2Package
{
    IEpub2Book[] Books { get; }
}
