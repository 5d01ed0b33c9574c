/*
 * Locates DAISY 3 books and opens them. Find accepts a directory, an .opf, an .ncx or a .zip path
 * and returns a DocumentOrigin for every OPF whose manifest names an NCX. Open turns such an
 * origin into an IDaisy3: a DirectoryDaisy3 for a loose OPF, or a ZippedDaisy3 for an OPF entry
 * inside an archive. Both zip paths read entry names with code page 932 through
 * Encoding.GetEncoding, and the static constructor runs CodePageInitializer before any of that.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Cydevex.Documents.OPF;
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Text;

namespace Cydevex.Documents.DAISY3;

public static class Daisy3
{
    /// <summary>
    /// Runs once, before any member of the class is used, so it precedes the
    /// Encoding.GetEncoding(932) calls in FindInZip and Open.
    /// </summary>
    static Daisy3()
    {
        CodePageInitializer.Initialize();
    }

    /// <summary>
    /// Returns an empty list for a missing path, or for a file whose extension is not .opf, .ncx or
    /// .zip. Extensions compare case-insensitively, so BOOK.OPF also matches.
    /// </summary>
    public static IReadOnlyList<DocumentOrigin> Find(string path)
    {
        if (!Directory.Exists(path))
        {
            if (!File.Exists(path))
            {
                return [];
            }
            
            if (Path.GetExtension(path).Equals(".opf", StringComparison.InvariantCultureIgnoreCase))
            {
                return FindFromOpf(path).ToArray();
            }

            if (Path.GetExtension(path).Equals(".ncx", StringComparison.InvariantCultureIgnoreCase))
            {
                return FindFromNcx(path).ToArray();
            }

            if (Path.GetExtension(path).Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                return FindInZip(path).ToArray();
            }

            return [];
        }

        // ディレクトリの検索
        return FindInDirectory(path).ToArray();
    }

    private static IEnumerable<DocumentOrigin> FindInDirectory(string directory)
    {
        // Only OPF files directly in the directory are considered, and an OPF is kept only if it
        // references an NCX, so a folder with two such OPFs yields two origins.
        var opfCandidate = FindOpf(directory);
        foreach (var opf in opfCandidate)
        {
            if (FindNcx(opf) != null)
            {
                yield return new DocumentOrigin(opf);
            }
        }
    }

    private static IEnumerable<DocumentOrigin> FindFromOpf(string opf)
    {
        if (FindNcx(opf) != null)
        {
            yield return new DocumentOrigin(opf);
        }

        yield break;
    }

    /// <summary>
    /// Starting from an NCX, scans the sibling OPF files and keeps those whose referenced NCX
    /// resolves to this same full path, so an NCX that no OPF references yields nothing.
    /// </summary>
    private static IEnumerable<DocumentOrigin> FindFromNcx(string path)
    {
        var directory = Path.GetDirectoryName(path);
        if (directory is null)
        {
            yield break;
        }

        var opfCandidate = FindOpf(directory);
        foreach (var opf in opfCandidate)
        {
            var ncx = FindNcx(opf);
            if (ncx is not null && PathHelper.FullPathEquals(path, ncx))
            {
                yield return new DocumentOrigin(opf);
            }
        }

        yield break;
    }
    
    private static IEnumerable<DocumentOrigin> FindInZip(string path)
    {
        // The result is materialized with ToArray before returning, because the archive is
        // disposed when this method exits and the deferred Where and Select read from it.
        using var zip = ZipFile.Open(path, ZipArchiveMode.Read, Encoding.GetEncoding(932));
        return FindOpfEntry(zip).Where(opf =>
        {
            return FindNcxEntry(zip, opf) is not null;
        }).Select(opf =>
        {
            return new DocumentOrigin(path, opf);
        }).ToArray();
    }

    private static IEnumerable<string> FindOpfEntry(ZipArchive archive)
    {
        var entryCollection = archive.Entries;
        foreach (var entry in entryCollection)
        {
            if(!entry.Name.EndsWith(".opf", StringComparison.InvariantCultureIgnoreCase)) continue;
            yield return entry.FullName;
        }
    }

    private static string? FindNcxEntry(ZipArchive zipArchive, string opfEntry)
    {
        var dummyBasePath = new Uri("http://example.com");
            
        var entry = zipArchive.GetEntry(opfEntry);
        if (entry == null) throw new ArgumentException(nameof(opfEntry));
        using var opfStream = entry.Open();
        return (Opf.GetNcx(opfStream, new Uri(dummyBasePath, entry.FullName))?.LocalPath.TrimStart('/'));
    }

    /// <summary>
    /// Throws ArgumentException for a directory and FileNotFoundException for a missing file. It
    /// also throws ArgumentException for any other extension, or for a zip origin that has no
    /// InnerPath.
    /// </summary>
    public static IDaisy3 Open(DocumentOrigin documentOrigin)
    {
        if (Directory.Exists(documentOrigin.FilePath))
        {
            throw new ArgumentException(nameof(documentOrigin));
        }

        if (!File.Exists(documentOrigin.FilePath))
        {
            throw new FileNotFoundException(documentOrigin.ToString(), documentOrigin.FileName);
        }
            
        if (PathHelper.AsFilePath(documentOrigin.FilePath).ExtensionEquals(".opf"))
        {
            return new DirectoryDaisy3(documentOrigin.FilePath);
        }
            
        if (PathHelper.AsFilePath(documentOrigin.FilePath).ExtensionEquals(".zip"))
        {
            var opf = documentOrigin.InnerPath;
            if (opf is not null)
            {
                // The archive is not disposed here. It is handed to ZippedDaisy3 together with the
                // OPF entry path.
                var zipStream = ZipFile.Open(documentOrigin.FilePath, ZipArchiveMode.Read, Encoding.GetEncoding(932));
                return new ZippedDaisy3(zipStream, opf);
            }
        }
            
        throw new ArgumentException("", nameof(documentOrigin));
    }

    /// <summary>
    /// The search is non-recursive, so OPF files in subdirectories are not found.
    /// </summary>
    private static IEnumerable<string> FindOpf(DirectoryPath directoryPath)
    {
        return directoryPath.EnumerateFiles("*.opf", SearchOption.TopDirectoryOnly)
            .Select(opf => opf.FullPath)
            .OfType<string>();
    }

    private static string? FindNcx(string opf)
    {
        // The OPF file is the base URI, so NCX hrefs resolve to local paths next to the OPF.
        var baseUrl = new Uri(opf);
        using var stream = File.OpenRead(opf);
        var ncx = Opf.GetNcx(stream, baseUrl);
        // Returns null when the OPF names no NCX, and callers use that to reject the OPF.
        return ncx?.LocalPath;
    }
        
    private static bool IsDaisy3(string directory)
    {
        // opfがある
        var opf = Directory.EnumerateFiles(directory, "*.opf", SearchOption.TopDirectoryOnly).FirstOrDefault();
        if (opf is null) return false;
            
        // opfがncxを参照している
        var baseUrl = new Uri(opf);
        using var stream = File.OpenRead(opf);
        var ncx = Opf.GetNcx(stream, baseUrl);
        return ncx is not null;
    }

    private static bool IsDaisy3(ZipArchive zip)
    {
        var opfEntry = zip.Entries.FirstOrDefault(x => x.Name.EndsWith(".opf", StringComparison.InvariantCultureIgnoreCase));
        // opfがある
        if (opfEntry is null) return false;
            
        // opfがncxを参照している
        var dummyBasePath = new Uri("http://example.com");
        using var opfStream = opfEntry.Open();
        var ncx = Opf.GetNcx(opfStream, new Uri(dummyBasePath, opfEntry.FullName));
        return ncx is not null;
    }
}
