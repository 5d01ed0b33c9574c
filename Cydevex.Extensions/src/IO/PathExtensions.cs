/*
 * Supports the path types with four pieces: a System.Text.Json converter for FilePath, a FileType
 * record that builds file-dialog filter strings, a comparer for path strings, and PathHelper.
 * Equality, ordering and hashing all compare paths after NormalizePath and ignore case. The other
 * helpers split and recombine paths, replace invalid characters, test containment and find unused
 * " (n)" names.
 */
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.IO;

public sealed class FilePathJsonConverter : JsonConverter<FilePath>
{
    /// <summary>
    /// Accepts either a plain string or an object with a string "path" property. JsonNode.Parse
    /// consumes the whole object, which leaves the reader on its closing brace. An object without
    /// that property throws JsonException, and a JSON null gives an empty FilePath.
    /// </summary>
    public override FilePath Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        if (reader.TokenType == JsonTokenType.StartObject)
        {
            var node = JsonNode.Parse(ref reader)?.AsObject();
            if (node != null && node.TryGetPropertyValue("path", out var pathNode))
            {
                var path = pathNode?.GetValue<string>();
                if (path != null)
                {
                    return new FilePath(path);
                }
            }

            throw new JsonException();
        }

        string? orig = reader.GetString();
        if (orig is null) return new FilePath();
        return new FilePath(orig);
    }

    /// <summary>
    /// Writes OriginalPath rather than FullPath, so relative paths round-trip unchanged and are
    /// resolved again when read.
    /// </summary>
    public override void Write(Utf8JsonWriter writer, FilePath value, JsonSerializerOptions options)
    {
        if (value.OriginalPath == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStringValue(value.OriginalPath);
    }

    public override FilePath ReadAsPropertyName(ref Utf8JsonReader reader, Type typeToConvert,
        JsonSerializerOptions options)
    {
        string? orig = reader.GetString();
        if (orig is null) return new FilePath();
        return new FilePath(orig);
    }

    /// <summary>
    /// Property names cannot be null, so an empty instance is written as an empty name. That name
    /// reads back as a FilePath whose OriginalPath is empty.
    /// </summary>
    public override void WriteAsPropertyName(Utf8JsonWriter writer, FilePath value, JsonSerializerOptions options)
    {
        writer.WritePropertyName(value.OriginalPath ?? string.Empty);
    }
}

public sealed record FileType
{
    public string Description { get; }
    public string[] Extensions { get; }
    public string DefaultExtension => Extensions[0];
    public string Filter { get; }

    /// <summary>
    /// Extensions are stored after RemoveAsterisk. A call with no extensions stores "*.*" as it is,
    /// and DefaultExtension is the first entry. Filter joins the AddAsterisk forms with commas for
    /// the label and semicolons for the pattern, giving "Description (e1,e2)|e1;e2".
    /// </summary>
    public FileType(string description, params string[] extensions)
    {
        Description = description;
        Extensions = extensions.Length is 0
            ? ["*.*"]
            : extensions.Select(ExtensionHelper.RemoveAsterisk).ToArray();

        var filterExtensions = Extensions.Select(ExtensionHelper.AddAsterisk).ToArray();
        var extensionsWithSpace = string.Join(",", filterExtensions);
        var extensionsWithoutSpace = string.Join(";", filterExtensions);

        Filter = $"{Description} ({extensionsWithSpace})|{extensionsWithoutSpace}";
    }

    /// <summary>
    /// Path.GetExtension keeps the leading dot, so a match needs the stored extensions in the same
    /// dotted form. The comparison ignores case.
    /// </summary>
    public bool IsSupported(string? path)
    {
        if (path.IsNullOrWhiteSpace()) return false;

        string ext = Path.GetExtension(path);
        if (ext.IsNullOrWhiteSpace()) return false;

        return Extensions.Any(e => ext.Equals(e, StringComparison.InvariantCultureIgnoreCase));
    }
}

public sealed class FullPathEqualityComparer : IEqualityComparer<string>
{
    /// <summary>
    /// Two nulls are not equal here. GetHashCode normalizes in the same way, so strings that are
    /// equal under FullPathEquals hash alike.
    /// </summary>
    public bool Equals(string? x, string? y)
    {
        if (x is null) return false;
        if (y is null) return false;
        if (ReferenceEquals(x, y)) return true;
        return PathHelper.FullPathEquals(x, y);
    }

    public int GetHashCode([DisallowNull] string obj)
    {
        return PathHelper.NormalizePath(obj).GetHashCode(StringComparison.InvariantCultureIgnoreCase);
    }
}

public static class PathHelper
{
    /// <summary>
    /// Null maps to the default instance. Any other string, even an empty one, goes through the
    /// constructor.
    /// </summary>
    public static FilePath AsFilePath(this string? filePath)
    {
        if (filePath == null) return default;
        return new FilePath(filePath);
    }

    public static DirectoryPath AsDirectoryPath(this string? filePath)
    {
        if (filePath == null) return default;
        return new DirectoryPath(filePath);
    }

    /// <summary>
    /// Relative inputs resolve against the current directory, and trailing backslashes and case are
    /// ignored. With the current directory at C:\work, a\b.txt equals C:\WORK\a\b.txt\.
    /// </summary>
    public static bool FullPathEquals(string? x, string? y)
    {
        if (x is null) return false;
        if (y is null) return false;
        if (ReferenceEquals(x, y)) return true;

        var xNormalized = NormalizePath(x);
        var yNormalized = NormalizePath(y);

        return StringComparer.InvariantCultureIgnoreCase.Equals(xNormalized, yNormalized);
    }

    /// <summary>
    /// A null x gives -1 before y is checked, so two nulls also give -1.
    /// </summary>
    public static int FullPathCompare(string? x, string? y)
    {
        if (x is null) return -1;
        if (y is null) return 1;
        if (ReferenceEquals(x, y)) return 0;

        var xNormalized = NormalizePath(x);
        var yNormalized = NormalizePath(y);

        return StringComparer.InvariantCultureIgnoreCase.Compare(xNormalized, yNormalized);
    }

    /// <summary>
    /// Null, empty or whitespace text is returned unchanged.
    /// </summary>
    [return: NotNullIfNotNull("path")]
    public static string? NormalizePath(string? path)
    {
        if (path.IsNotNullOrWhiteSpace()) return Path.GetFullPath(path).TrimEnd('\\');
        return path;
    }

    /// <summary>
    /// The extension is appended as given: for C:\a\b.txt, ".md" gives C:\a\b.md but "md" gives
    /// C:\a\bmd.
    /// </summary>
    [return: NotNullIfNotNull("path")]
    public static string? ChangeExtension(string? path, string extension)
    {
        if (path.IsNullOrWhiteSpace()) return path;
        var dir = Path.GetDirectoryName(path);
        var nameWithoutExtension = Path.GetFileNameWithoutExtension(path);

        if (dir is null)
        {
            return nameWithoutExtension + extension;
        }

        return Path.Combine(dir, nameWithoutExtension + extension);
    }


    public static bool ContainsInvalidChar(string path)
    {
        return Path.GetInvalidPathChars().Any(path.Contains);
    }

    /// <summary>
    /// Uses the file-name set of invalid characters, which includes the separator, so "a/b" becomes
    /// "a-b".
    /// </summary>
    public static string ReplaceFileNameInvalidChar(this string fileName, char replace = '-')
    {
        return new string(fileName.Select(ch => (ch, replace).Replacer()).ToArray());
    }

    /// <summary>
    /// Makes one pass per invalid path character. The default replacer deletes matches, and a
    /// replacer may return several characters.
    /// </summary>
    public static string ReplaceInvalidChar(string origPath, Func<char, string>? replacer = null)
    {
        replacer ??= _ => string.Empty;
        string newPath = origPath;

        foreach (char invalidPathChar in Path.GetInvalidPathChars())
        {
            newPath = newPath.Select(c => c == invalidPathChar
                ? replacer(c)
                : c.ToString()).JoinString();
        }

        return newPath;
    }

    internal static char Replacer(this (char, char) tuple)
    {
        return Path.GetInvalidFileNameChars().Contains(tuple.Item1) ? tuple.Item2 : tuple.Item1;
    }


    /// <summary>
    /// Each part is transformed on its own, and the extension includes its dot. For C:\a\b.txt, a
    /// name transformer s =&gt; s + "_x" gives C:\a\b_x.txt.
    /// </summary>
    [return: NotNullIfNotNull("path")]
    public static string? TransformPath(string? path, Func<string, string>? directoryTransformer = null,
        Func<string, string>? fileNameWithoutExtensionTransformer = null,
        Func<string, string>? extensionTransformer = null)
    {
        if (path.IsNullOrWhiteSpace()) return path;
        var directory = Path.GetDirectoryName(path);
        if (directory is not null && directoryTransformer is not null)
        {
            directory = directoryTransformer.Invoke(directory);
        }

        string withoutExtension = Path.GetFileNameWithoutExtension(path);
        if (fileNameWithoutExtensionTransformer is not null)
        {
            withoutExtension = fileNameWithoutExtensionTransformer.Invoke(withoutExtension);
        }

        string extension = Path.GetExtension(path);
        if (extensionTransformer is not null)
        {
            extension = extensionTransformer.Invoke(extension);
        }

        if (directory is null)
        {
            return withoutExtension + extension;
        }

        return Path.Combine(directory, withoutExtension + extension);
    }

    /// <summary>
    /// True when path is basePath or lies under it. From C:\a, the path C:\a\b\c.txt gives b\c.txt
    /// (true), C:\x gives ..\x (false), and D:\y stays rooted (false).
    /// </summary>
    public static bool Contains(string basePath, string path)
    {
        var relative = Path.GetRelativePath(basePath, path);
        return relative.StartsWith("..") is false && Path.IsPathRooted(relative) is false;
    }

    /// <summary>
    /// The whole last segment is kept as the name, so C:\a\dir.v2 becomes C:\a\dir.v2 (1).
    /// GetAlternativeFilePath instead turns C:\a\b.txt into C:\a\b (1).txt. Both throw
    /// ArgumentException when there is no directory part.
    /// </summary>
    public static string GetAlternativeDirectoryPath(string path)
    {
        var directory = Path.GetDirectoryName(path);
        if (directory is null)
            throw new ArgumentException("Argument path: " + path, nameof(path));

        var name = Path.GetFileName(path);

        return GetAlternativePath(directory, name, "");
    }

    public static string GetAlternativeFilePath(string path)
    {
        var dir = Path.GetDirectoryName(path);
        if (dir is null)
            throw new ArgumentException("Argument path: " + path, nameof(path));

        var name = Path.GetFileNameWithoutExtension(path);
        var extension = Path.GetExtension(path);

        return GetAlternativePath(dir, name, extension);
    }

    public static bool Exist(string path)
    {
        return File.Exists(path) || Directory.Exists(path);
    }

    public static bool NotExist(string path)
    {
        return File.Exists(path) is false && Directory.Exists(path) is false;
    }

    /// <summary>
    /// Tries counters from 1 upward and returns the first candidate that is neither a file nor a
    /// directory.
    /// </summary>
    static string GetAlternativePath(string directory, string fileWoExtension, string extension)
    {
        for (long i = 1; i < long.MaxValue; i++)
        {
            string newAddition = $" ({i})";
            string movePath = Path.Combine(directory, fileWoExtension + newAddition + extension);

            if (NotExist(movePath)) return movePath;
        }

        throw new IOException($"Can not get alternative path for {fileWoExtension}{extension} @ {directory}");
    }
}
