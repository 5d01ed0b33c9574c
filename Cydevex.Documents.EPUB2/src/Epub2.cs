/*
 * Decides whether a file or zip archive holds an EPUB 2 package, and opens it as a package or a
 * book. Path-based checks first filter by extension. They then open the archive and ask
 * Epub.DetectVersion for a Ver2 root file, turning any exception while opening or detecting into
 * false. Open combines that check with OpenFile and returns null instead of throwing.
 */
using System.IO.Compression;
using Cydevex.Documents.EPUB;
using Cydevex.Documents.EPUB2.Book;
using Cydevex.Documents.EPUB2.Package;

namespace Cydevex.Documents.EPUB2;

/// <summary>
/// EPUB2判定関数。
/// </summary>
public static class Epub2
{
    public static bool IsSupported(string file)
    {
        return IsContained(file);
    }

    public static bool IsSupported(string file, string rootFilePath)
    {
        return IsContained(file, rootFilePath);
    }

    public static bool IsSupportedExtension(string file)
    {
        // The extension test ignores case, so "BOOK.EPUB" and "a.Zip" both pass; any other
        // extension is rejected before the file is opened.
        if (Path.GetExtension(file).Equals(".zip", StringComparison.InvariantCultureIgnoreCase)) return true;
        if (Path.GetExtension(file).Equals(".epub", StringComparison.InvariantCultureIgnoreCase)) return true;
        return false;
    }

    public static bool IsContained(string file)
    {
        if (!IsSupportedExtension(file)) return false;
        try
        {
            using var zip = ZipFile.OpenRead(file);
            return IsContained(zip);
        }
        catch
        {
            return false;
        }
    }

    public static bool IsContained(string file, string rootFilePath)
    {
        if (!IsSupportedExtension(file)) return false;
        try
        {
            using var zip = ZipFile.OpenRead(file);
            return IsContained(zip, rootFilePath);
        }
        catch
        {
            return false;
        }
    }

    public static bool IsContained(ZipArchive zip)
    {
        return Epub.DetectVersion(zip).Any(x => x.Version == EpubVer.Ver2);
    }

    public static bool IsContained(ZipArchive zip, string rootFilePath)
    {
        // The Ver2 entry's root file path must equal rootFilePath exactly, because string ==
        // compares ordinally and case-sensitively.
        return Epub.DetectVersion(zip).Any(x => x.Version == EpubVer.Ver2 && x.RootFile.FullPath == rootFilePath);
    }

    public static IEpub2Package? Open(string path)
    {
        try
        {
            return IsSupported(path) ? OpenFile(path) : null;
        }
        catch
        {
            return null;
        }
    }

    public static IEpub2Package OpenFile(string file)
    {
        // The archive opened here is handed to the package and is not disposed in this method.
        return OpenZip(ZipFile.OpenRead(file));
    }

    public static IEpub2Package OpenZip(ZipArchive zip)
    {
        return new ZippedEpub2Package(zip);
    }
    
    public static IEpub2Book OpenBook(string file, string rootPath)
    {
        return new Epub2Book(ZipFile.OpenRead(file), rootPath);
    }
}
