/*
 * Locates and opens DAISY 2 books held as a folder with ncc.html, a bare ncc.html file, or a zip
 * archive. Find turns a path into DocumentOrigin values, each a file path plus an optional entry
 * path inside it, and Open routes an origin to OpenDirectory, OpenNcc or OpenArchive by testing
 * the file system again. Folder and ncc.html origins end in DirectoryDaisy2, and zip origins end
 * in ZippedDaisy2. Zip entry names are read with code page 932 in both Find and OpenArchive.
 */
using Cydevex.Extensions.IO;
using Cydevex.Extensions.Text;
using System.IO.Compression;
using System.Text;

namespace Cydevex.Documents.DAISY2;

public static class Daisy2
{
    /// <summary>
    /// The static constructor runs once before any member is used, so this initialization comes
    /// before every Encoding.GetEncoding(932) call below.
    /// </summary>
    static Daisy2()
    {
        CodePageInitializer.Initialize();
    }

    /// <summary>
    /// 指定されたパスにある ``ncc.html`` の所在を返す
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public static IReadOnlyList<DocumentOrigin> Find(string path)
    {
        // A folder yields one origin only when ncc.html sits directly inside it. Otherwise the
        // File.Exists test below is false for a folder, and the result is empty.
        if (Directory.Exists(path))
        {
            var f = Path.Combine(path, "ncc.html").AsFilePath();
            if (f.Exists())
            {
                // FilePath here is the ncc.html file itself, not the folder, so Open later takes
                // its ncc.html branch.
                return [new DocumentOrigin(f.GetReadPathOrThrow(), null)];
            }
        }

        if (File.Exists(path))
        {
            if (Path.GetFileName(path).Equals("ncc.html", StringComparison.InvariantCultureIgnoreCase))
            {
                return [new DocumentOrigin(path, null)];
            }

            // A zip gives one origin per ncc.html entry at any depth, so one archive can hold
            // several books. The archive path is FilePath and the entry path is InnerPath.
            if (Path.GetExtension(path).Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
            {
                using var zip = ZipFile.Open(path, ZipArchiveMode.Read, Encoding.GetEncoding(932));
                // ToArray is needed because FindNcc is lazy; without it the entries would be read
                // after the using has disposed the archive.
                return FindNcc(zip).Select(f => new DocumentOrigin(path, f)).ToArray();
            }
        }

        return [];
    }

    /// <summary>
    /// 指定したパスから DAISY2 Document の展開を試みます。
    /// </summary>
    /// <param name="documentOrigin"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static IDaisy2 Open(DocumentOrigin documentOrigin)
    {
        // Without an inner path, the origin must be a folder or a file named ncc.html in any
        // letter case. Anything else throws ArgumentException with an empty message.
        if (documentOrigin.InnerPath is null)
        {
            if (Directory.Exists(documentOrigin.FilePath))
            {
                return OpenDirectory(documentOrigin.FilePath);
            }

            var ncc = documentOrigin.FilePath.AsFilePath();
            if (ncc.Exists() && ncc.GetFileName().Equals("ncc.html", StringComparison.InvariantCultureIgnoreCase))
            {
                return OpenNcc(ncc.GetReadPathOrThrow());
            }

            throw new ArgumentException("", nameof(documentOrigin));
        }
        else
        {
            // With an inner path, a folder origin must contain that relative file and it must be
            // named ncc.html. Otherwise a .zip file origin is opened with the inner path as the
            // entry. A folder whose entry fails these tests also ends in the throw below.
            if (Directory.Exists(documentOrigin.FilePath))
            {
                var file = Path.Combine(documentOrigin.FilePath, documentOrigin.InnerPath);
                if (File.Exists(file))
                {
                    if (file.AsFilePath().GetFileName().Equals("ncc.html", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return OpenNcc(file);
                    }
                }
            }

            if (File.Exists(documentOrigin.FilePath))
            {
                var file = documentOrigin.FilePath.AsFilePath();
                if (file.GetExtension().Equals(".zip", StringComparison.InvariantCultureIgnoreCase))
                {
                    return OpenArchive(documentOrigin.FilePath, documentOrigin.InnerPath);
                }
            }

            throw new ArgumentException("", nameof(documentOrigin));
        }
    }

    /// <summary>
    /// 指定したディレクトリ直下にある ``ncc.html`` を展開します
    /// </summary>
    /// <param name="dir"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static IDaisy2 OpenDirectory(string dir)
    {
        if (!Directory.Exists(dir))
        {
            throw new ArgumentException(message: null, nameof(dir));
        }

        if (Path.Combine(dir, "ncc.html").AsFilePath().NotExists())
        {
            throw new ArgumentException(message: null, nameof(dir));
        }

        return new DirectoryDaisy2(dir);
    }

    /// <summary>
    /// 指定した NCC(ncc.html) から DAISY2 Document の展開を試みます
    /// </summary>
    /// <param name="nccHtml"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static IDaisy2 OpenNcc(string nccHtml)
    {
        // The file's name is not checked here. The book is opened from its parent folder, so
        // OpenDirectory still requires ncc.html there.
        if (!File.Exists(nccHtml))
        {
            throw new ArgumentException(message: null, paramName: nameof(nccHtml));
        }

        return OpenDirectory(Path.GetDirectoryName(nccHtml)!);
    }


    /// <summary>
    /// 指定した zip から DAISY2 Archive の展開を試みます。
    /// </summary>
    /// <param name="archive"></param>
    /// <param name="entrty"></param>
    /// <returns></returns>
    /// <exception cref="ArgumentException"></exception>
    public static IDaisy2 OpenArchive(string archive, string entrty)
    {
        if (!File.Exists(archive))
        {
            throw new ArgumentException(message: null, nameof(archive));
        }

        // The archive is not disposed in this method; it stays open as handed to ZippedDaisy2. The
        // entry is not checked against the archive here.
        return new ZippedDaisy2(ZipFile.Open(archive, ZipArchiveMode.Read, Encoding.GetEncoding(932)), entrty);
    }

    /// <summary>
    /// Matches the last segment of each entry name against ncc.html in any letter case, and yields
    /// the full entry path lazily in archive order.
    /// </summary>
    private static IEnumerable<string> FindNcc(ZipArchive zip)
    {
        foreach (var entry in zip.Entries)
        {
            if (entry.Name.Equals("ncc.html", StringComparison.InvariantCultureIgnoreCase))
            {
                yield return entry.FullName;
            }
        }
    }
}
