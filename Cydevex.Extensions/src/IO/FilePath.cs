/*
 * Wraps a file path in a value type that keeps the text as given and a normalized absolute form,
 * both computed once in the constructor through PathHelper.NormalizePath. Validity, absoluteness,
 * equality, hashing and ordering are all derived from these two strings, and the given text is
 * used only when no normalized form exists. Most name, extension and directory helpers throw
 * InvalidOperationException on an empty instance. The path-building helpers return new instances
 * through the implicit string conversion. The Get...OrThrow methods check the path with
 * IOException before returning FullPath for reading or writing.
 */
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Text.Json.Serialization;
using CommunityToolkit.Diagnostics;
using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.IO;

[JsonConverter(typeof(FilePathJsonConverter))]
public readonly struct FilePath : IEquatable<FilePath>, IComparable<FilePath>, IComparable<string>, IComparable
{
    public string? OriginalPath { get; }

    [JsonIgnore]
    [IgnoreDataMember]
    public string? FullPath { get; }

    /// <summary>
    /// Normalizing resolves relative input against the current directory through Path.GetFullPath
    /// and strips trailing backslashes. IsAbsolute holds only when that changed nothing apart from
    /// letter case: C:\a\b.txt stays as it is and is absolute, while b.txt becomes something like
    /// C:\work\b.txt and is not. Null or empty input leaves FullPath null, so IsValid and
    /// IsAbsolute are both false.
    /// </summary>
    public FilePath(string path)
    {
        this.OriginalPath = path;
        this.FullPath = OriginalPath.IsNotNullOrEmpty()
            ? PathHelper.NormalizePath(OriginalPath)
            : null;
        this.IsValid = FullPath.IsNotNullOrEmpty() && !PathHelper.ContainsInvalidChar(FullPath);
        this.IsAbsolute = FullPath is not null && StringComparer.InvariantCultureIgnoreCase.Equals(OriginalPath, FullPath);
    }

    /// <summary>
    /// Matches default(FilePath): there is no path, and the instance is invalid and not absolute.
    /// </summary>
    public FilePath()
    {
        this.OriginalPath = null;
        this.FullPath = null;
        this.IsValid = false;
        this.IsAbsolute = false;
    }

    [JsonIgnore]
    [MemberNotNullWhen(true, nameof(FullPath))]
    public bool IsValid { get; }

    [JsonIgnore]
    [MemberNotNullWhen(false, nameof(FullPath))]
    public bool IsInvalid => !IsValid;

    [JsonIgnore]
    [MemberNotNullWhen(true, nameof(FullPath))]
    public bool IsAbsolute { get; }

    /// <summary>
    /// Any string converts implicitly, which lets the path-building methods below return
    /// Path.Combine results directly. The reverse conversion yields FullPath, so an empty instance
    /// gives null.
    /// </summary>
    public static implicit operator FilePath(string path)
    {
        return new FilePath(path);
    }

    public static implicit operator string?(FilePath path)
    {
        return path.FullPath;
    }

    /// <summary>
    /// When there is no normalized path, the raw text is compared case-insensitively. Otherwise
    /// FullPathEquals normalizes both sides again and ignores case, and it returns false when other
    /// has no FullPath.
    /// </summary>
    public bool Equals(FilePath other)
    {
        if (FullPath.IsNullOrEmpty())
        {
            return StringComparer.InvariantCultureIgnoreCase.Equals(OriginalPath, other.OriginalPath);
        }

        return PathHelper.FullPathEquals(FullPath, other.FullPath);
    }

    public bool Equals(string? other)
    {
        if (FullPath.IsNullOrEmpty())
        {
            return StringComparer.InvariantCultureIgnoreCase.Equals(OriginalPath, other);
        }

        return PathHelper.FullPathEquals(FullPath, other);
    }

    /// <summary>
    /// Path.GetExtension keeps the leading dot. For b.TXT, ExtensionEquals(".txt") is true but
    /// ExtensionEquals("txt") is false.
    /// </summary>
    public bool ExtensionEquals(string extension)
    {
        if (FullPath.IsNullOrEmpty())
        {
            return StringComparer.InvariantCultureIgnoreCase.Equals(Path.GetExtension(OriginalPath), extension);
        }

        return StringComparer.InvariantCultureIgnoreCase.Equals(GetExtension(), extension);
    }

    /// <summary>
    /// The ThrowIf helpers carry MemberNotNull, so FullPath is treated as non-null after they
    /// return. The read check also requires the file to exist.
    /// </summary>
    public string GetReadPathOrThrow()
    {
        ThrowIfNotReadable();
        return FullPath;
    }

    /// <summary>
    /// Only validity is checked here: a file may already exist at the path, and its directory may
    /// be missing.
    /// </summary>
    public string GetWritePathOrThrow()
    {
        ThrowIfNotCreatable();
        return FullPath;
    }

    /// <summary>
    /// Throws IOException when the path is invalid or when a file already exists there.
    /// </summary>
    public string GetNewCreatePathOrThrow()
    {
        ThrowIfNotNewCreatable();
        return FullPath;
    }


    /// <summary>
    /// These attributes let callers use FullPath without null checks after a true Exists or a false
    /// NotExists. Only files count, so a directory at the path reports as not existing.
    /// </summary>
    [MemberNotNullWhen(true, nameof(FullPath))]
    public bool Exists()
    {
        if (FullPath.IsNullOrEmpty()) return false;
        return File.Exists(FullPath);
    }

    [MemberNotNullWhen(false, nameof(FullPath))]
    public bool NotExists()
    {
        if (FullPath.IsNullOrEmpty()) return true;
        return File.Exists(FullPath) is false;
    }

    public string GetFileName()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return Path.GetFileName(FullPath);
    }

    public string GetFileNameWithoutExtension()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return Path.GetFileNameWithoutExtension(FullPath);
    }

    public bool HasExtension()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return Path.HasExtension(FullPath);
    }

    public string GetExtension()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        return Path.GetExtension(FullPath);
    }

    /// <summary>
    /// Unlike the helpers around it, this returns null instead of throwing when there is no path.
    /// </summary>
    public string? GetDirectoryName()
    {
        if (FullPath.IsNullOrEmpty()) return null;
        return Path.GetDirectoryName(FullPath);
    }

    /// <summary>
    /// When GetDirectoryName returns null, as it does for a root, a parameterless DirectoryPath is
    /// returned.
    /// </summary>
    public DirectoryPath Directory()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        var directoryName = Path.GetDirectoryName(FullPath);

        if (directoryName is null) return new DirectoryPath();
        return new DirectoryPath(directoryName);
    }

    /// <summary>
    /// Keeps the current extension when fileName has none: for C:\a\b.txt, ChangeFileName("c")
    /// gives C:\a\c.txt and ChangeFileName("c.md") gives C:\a\c.md. Any directory part in fileName
    /// is dropped.
    /// </summary>
    public FilePath ChangeFileName(string fileName)
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        DirectoryPath directory = Directory();
        string nameWoExtension = Path.GetFileNameWithoutExtension(fileName);
        string extension = Path.GetExtension(fileName);

        if (string.IsNullOrWhiteSpace(extension))
        {
            extension = GetExtension();
        }

        return Path.Combine(directory, nameWoExtension + extension);
    }

    /// <summary>
    /// The extension is passed to Path.ChangeExtension as given. If that call returns null, this
    /// instance is returned unchanged.
    /// </summary>
    public FilePath ChangeExtension(string extension)
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        var changed = Path.ChangeExtension(FullPath, extension);
        if (changed is null) return this;
        return new FilePath(changed);
    }

    public FilePath EnsureParentDirectoryExists()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        DirectoryPath directory = Directory();
        directory.EnsureExists();
        return this;
    }

    /// <summary>
    /// Returns this path when no file is there. Otherwise it returns the first free numbered
    /// sibling, such as C:\a\b (1).txt, skipping names already taken by files or directories.
    /// Nothing is created, so the returned name is only free at the moment it is checked.
    /// </summary>
    public FilePath EnsureNotExists()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();

        if (Exists())
        {
            var path = PathHelper.GetAlternativeFilePath(FullPath);
            return path;
        }

        return this;
    }

    public FilePath GetTempFileInSameDirectory()
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        var directory = Directory();
        return directory.GetTempFile();
    }

    /// <summary>
    /// For C:\a\b.txt, AddPrefix("old_") gives C:\a\old_b.txt and AddSuffix("_old") gives
    /// C:\a\b_old.txt.
    /// </summary>
    public FilePath AddPrefix(string prefix)
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        DirectoryPath directory = Directory();
        string nameWoExtension = GetFileNameWithoutExtension();
        string extension = GetExtension();

        return Path.Combine(directory, prefix + nameWoExtension + extension);
    }

    public FilePath AddSuffix(string suffix)
    {
        if (FullPath.IsNullOrEmpty()) ThrowHelper.ThrowInvalidOperationException();
        DirectoryPath directory = Directory();

        string nameWoExtension = GetFileNameWithoutExtension();
        string extension = GetExtension();

        return Path.Combine(directory, nameWoExtension + suffix + extension);
    }

    /// <summary>
    /// Returns FullPath, which is null for an empty instance.
    /// </summary>
    public override string ToString()
    {
        return FullPath!;
    }

    public override bool Equals(object? obj)
    {
        return obj is FilePath filePath && Equals(filePath);
    }

    /// <summary>
    /// A case-insensitive hash of the normalized path, matching the case-insensitive comparison
    /// that Equals uses. Every instance without FullPath hashes to 0.
    /// </summary>
    public override int GetHashCode()
    {
        if (FullPath is null) return 0;
        return StringComparer.InvariantCultureIgnoreCase.GetHashCode(FullPath);
    }

    public static bool operator ==(FilePath left, FilePath right)
    {
        return left.Equals(right);
    }

    public static bool operator !=(FilePath left, FilePath right)
    {
        return left.Equals(right) is false;
    }

    public int CompareTo(FilePath other)
    {
        return CompareTo(other.FullPath);
    }

    /// <summary>
    /// FullPathCompare checks nulls first. If this instance has no FullPath the result is -1, even
    /// when other is also null; a null other gives 1.
    /// </summary>
    public int CompareTo(string? other)
    {
        return PathHelper.FullPathCompare(this.FullPath, other);
    }

    /// <summary>
    /// A null argument sorts first, so the result is 1. Other non-FilePath objects are compared by
    /// their ToString text.
    /// </summary>
    public int CompareTo(object? obj)
    {
        if (obj == null) return 1;

        if (obj is FilePath filePath)
        {
            return CompareTo(filePath);
        }

        return CompareTo(obj.ToString());
    }

    public static bool operator <(FilePath left, FilePath right)
    {
        return left.CompareTo(right) < 0;
    }

    public static bool operator >(FilePath left, FilePath right)
    {
        return left.CompareTo(right) > 0;
    }

    public static bool operator <=(FilePath left, FilePath right)
    {
        return left.CompareTo(right) <= 0;
    }

    public static bool operator >=(FilePath left, FilePath right)
    {
        return left.CompareTo(right) >= 0;
    }

    /// <summary>
    /// The messages embed FullPath, which adds no text when it is null.
    /// </summary>
    [MemberNotNull(nameof(FullPath))]
    void ThrowIfNotCreatable()
    {
        if (IsInvalid)
            throw new IOException("ファイル " + FullPath + " は作成できません。パスが正しくありません。");
    }

    [MemberNotNull(nameof(FullPath))]
    void ThrowIfNotNewCreatable()
    {
        if (IsInvalid)
            throw new IOException("ファイル " + FullPath + " は作成できません。パスが正しくありません。");

        if (Exists())
            throw new IOException("ファイル " + FullPath + " は作成できません。パスのファイルがすでに存在します。");
    }

    [MemberNotNull(nameof(FullPath))]
    void ThrowIfNotReadable()
    {
        if (IsInvalid)
            throw new IOException("ファイル " + FullPath + " は作成できません。パスが正しくありません。");

        if (NotExists())
            throw new IOException("ファイル " + FullPath + " は作成できません。パスのファイルが存在しません。");
    }
}
