/*
 * Wraps a directory path, keeping the text as given in OriginalPath and a normalized form in
 * FullPath, and builds existence checks, creation, child paths, temporary names and enumeration on
 * the normalized form. Members that need a path throw InvalidOperationException when FullPath is
 * null or empty, as it is for the default value. Conversion to string yields FullPath, while the
 * JSON converter keeps OriginalPath, so a JSON round trip preserves the text as written and
 * recomputes FullPath.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json;
using System.Text.Json.Serialization;
using CommunityToolkit.Diagnostics;
using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.IO;

/// <summary>
/// The directory sibling of FilePath. Serialized through DirectoryPathJsonConverter, which writes
/// OriginalPath.
/// </summary>
[JsonConverter(typeof(DirectoryPathJsonConverter))]
public readonly struct DirectoryPath : IEquatable<DirectoryPath>
{
    public string? OriginalPath { get; }

    /// <summary>
    /// Left out of serialization because the constructor derives it again from OriginalPath.
    /// </summary>
    [JsonIgnore]
    [IgnoreDataMember]
    public string? FullPath { get; }

    public DirectoryPath(string path)
    {
        this.OriginalPath = path;
        // Null or empty input leaves FullPath null, so new DirectoryPath("") behaves like the
        // default value in every member that checks FullPath.
        this.FullPath = OriginalPath.IsNotNullOrEmpty()
            ? PathHelper.NormalizePath(OriginalPath)
            : null;
    }

    public DirectoryPath()
    {
        this.OriginalPath = null;
        this.FullPath = null;
    }

    public static implicit operator DirectoryPath(string path)
    {
        return new DirectoryPath(path);
    }

    /// <summary>
    /// Yields FullPath rather than OriginalPath, and null for a default value.
    /// </summary>
    public static implicit operator string?(DirectoryPath path)
    {
        return path.FullPath;
    }

    [MemberNotNullWhen(true, nameof(FullPath))]
    public bool Exists()
    {
        if (FullPath.IsNullOrEmpty()) return false;
        return System.IO.Directory.Exists(FullPath);
    }

    public DirectoryPath EnsureExists()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        // CreateDirectory succeeds when the directory already exists, so repeated calls work; this
        // is returned for chaining.
        System.IO.Directory.CreateDirectory(FullPath);
        return this;
    }

    /// <summary>
    /// Returns this when nothing exists at the path, else the first free name with " (n)".
    /// </summary>
    public DirectoryPath EnsureNotExists()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();

        if (PathHelper.Exist(FullPath))
        {
            return PathHelper.GetAlternativeDirectoryPath(FullPath);
        }

        return this;
    }

    /// <summary>
    /// A root path has no parent, so a default DirectoryPath is returned.
    /// </summary>
    public DirectoryPath Directory()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        // GetDirectoryName returns null for a root such as "C:\".
        var directoryName = Path.GetDirectoryName(FullPath);

        if (directoryName is null) return new DirectoryPath();
        return new DirectoryPath(directoryName);
    }

    public FilePath GetFile(string fileName)
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return new FilePath(Path.Combine(FullPath, fileName));
    }

    public DirectoryPath GetSubDirectory(string name)
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return new DirectoryPath(Path.Combine(FullPath, name));
    }

    /// <summary>
    /// A free random file name in this directory; the file is not created.
    /// </summary>
    public FilePath GetTempFile()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return GetFile(Path.GetRandomFileName()).EnsureNotExists();
    }

    /// <summary>
    /// A new directory with a random name, created in this directory.
    /// </summary>
    public DirectoryPath GetTempDirectory()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        // The order matters: EnsureNotExists picks an untaken name, and EnsureExists then creates
        // it, so the returned directory exists on disk.
        return GetSubDirectory(Path.GetRandomFileName()).EnsureNotExists().EnsureExists();
    }

    public IEnumerable<FilePath> EnumerateFiles(string searchPattern = "*", SearchOption searchOption = SearchOption.TopDirectoryOnly)
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        // Select is lazy, so each found path is converted to FilePath only as the sequence is
        // enumerated.
        return System.IO.Directory.EnumerateFiles(FullPath, searchPattern, searchOption).Select(x => (FilePath)x);
    }

    public IEnumerable<string> EnumerateFileSystemEntries()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return System.IO.Directory.EnumerateFileSystemEntries(FullPath);
    }

    public override string? ToString()
    {
        return FullPath;
    }

    public bool Equals(DirectoryPath other)
    {
        if (FullPath.IsNullOrEmpty())
        {
            // Without a FullPath both sides compare by original text ignoring case, so two default
            // values are equal, while a default value and one made from "" are not, since null and
            // "" differ.
            return StringComparer.InvariantCultureIgnoreCase.Equals(OriginalPath, other.OriginalPath);
        }

        return PathHelper.FullPathEquals(FullPath, other.FullPath);
    }

    public override bool Equals(object? obj)
    {
        return obj is DirectoryPath directoryPath && Equals(directoryPath);
    }

    public override int GetHashCode()
    {
        if (FullPath is null) return 0;
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(FullPath);
    }

    public static bool operator ==(DirectoryPath left, DirectoryPath right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(DirectoryPath left, DirectoryPath right)
    {
        return left.Equals(right) is false;
    }
}

/// <summary>
/// Reads and writes the plain string form, as FilePathJsonConverter does.
/// </summary>
public sealed class DirectoryPathJsonConverter : JsonConverter<DirectoryPath>
{
    public override DirectoryPath Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // A JSON null token reads as null here and becomes the default value.
        string? orig = reader.GetString();
        if (orig is null) return new DirectoryPath();
        return new DirectoryPath(orig);
    }

    public override void Write(Utf8JsonWriter writer, DirectoryPath value, JsonSerializerOptions options)
    {
        // A null OriginalPath is written as JSON null and reads back as the default; "" is written
        // as "" and reads back with a null FullPath.
        if (value.OriginalPath == null)
        {
            writer.WriteNullValue();
            return;
        }

        writer.WriteStringValue(value.OriginalPath);
    }
}
