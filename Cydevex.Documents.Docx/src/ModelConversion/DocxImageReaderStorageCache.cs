/*
 * Copies embedded image parts of a Word package into files under a folder and remembers, per
 * relationship id, the file path and content type. ReadEmbedImage does the work on the first
 * request for an id, and later requests return the remembered entry without touching the package
 * again. GetCachePath goes through the same method, so asking for a path can itself write the
 * file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Wordprocessing;
using System.Reactive.Disposables;
using Cydevex.Extensions.IO;

namespace Cydevex.Documents.Docx.ModelConversion;

public sealed class DocxImageReaderStorageCache : IDisposable
{
    private readonly WordprocessingDocument _document;
    private readonly Cydevex.Extensions.IO.DirectoryPath _imageFolder;
    private readonly CompositeDisposable _d = new();

    /// <summary>
    /// Keyed by image relationship id, so each id is written to disk at most once for the lifetime
    /// of this instance.
    /// </summary>
    private readonly Dictionary<string, (string path, string contentType)> _storageCacheCatalog =
        new();

    public DocxImageReaderStorageCache(WordprocessingDocument document,
        Cydevex.Extensions.IO.DirectoryPath imageFolder)
    {
        _document = document;
        _imageFolder = imageFolder;
    }

    public void Dispose()
    {
        _d.Dispose();
    }

    public (string path, string contentType)? ReadEmbedImage(string imagePartRelId)
    {
        // A cache hit returns before the package is opened, so repeated images in a document share
        // one file.
        if (_storageCacheCatalog.TryGetValue(imagePartRelId, out var cached)) return cached;

        var mainDocumentPart = _document.MainDocumentPart;
        // Without a main document part there is nothing to resolve the id against, and null is
        // returned with nothing cached.
        if (mainDocumentPart == null) return null;

        var part = mainDocumentPart.GetPartById(imagePartRelId);

        using var stream = part.GetStream(FileMode.Open, FileAccess.Read);

        var longPath = GetPath(imagePartRelId, part.ContentType);
        longPath.EnsureParentDirectoryExists();

        // CreateNew throws if the file already exists, so a name clash surfaces as an exception
        // instead of overwriting.
        using var fs = File.Open(longPath.GetNewCreatePathOrThrow(), FileMode.CreateNew, FileAccess.ReadWrite,
            FileShare.None);
        stream.CopyTo(fs);

        // The entry is recorded only after the copy has finished, so a failed copy leaves the id
        // uncached.
        _storageCacheCatalog.Add(imagePartRelId, (longPath.GetReadPathOrThrow(), part.ContentType));

        return (longPath.GetReadPathOrThrow(), part.ContentType);
    }

    private FilePath GetPath(string imagePartRelId, string partContentType)
    {
        // Characters that are invalid in file names are replaced with '-', so the id can be used
        // as a file name.
        var fileName = PathHelper.ReplaceFileNameInvalidChar(imagePartRelId, '-');
        var extension = GetExtension(partContentType);
        return _imageFolder
            .GetFile(fileName + extension)
            .EnsureNotExists();
    }

    private static string GetExtension(string partContentType)
    {
        return "";
    }

    public string? GetCachePath(string imagePartRelId)
    {
        return ReadEmbedImage(imagePartRelId)?.path;
    }
}
