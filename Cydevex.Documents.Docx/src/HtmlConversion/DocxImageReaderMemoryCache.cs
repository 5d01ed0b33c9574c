/*
 * Reads embedded images of a Word document by relationship id and caches each result, together
 * with its content type, for repeated lookups. Image bytes are copied into buffers rented from the
 * shared memory pool. Those buffers are registered with one disposable group and released together
 * by Dispose, so the memory handed out is valid only until the cache is disposed.
 */
using System.Buffers;
using System.Reactive.Disposables;
using DocumentFormat.OpenXml.Packaging;
using Reactive.Bindings.Extensions;
using Cydevex.Documents.Docx.Converters;

namespace Cydevex.Documents.Docx.HtmlConversion;

public sealed class DocxImageReaderMemoryCache(WordprocessingDocument document)
    : IDisposable
{
    private readonly CompositeDisposable _d = [];

    private readonly Dictionary<string, (ReadOnlyMemory<byte> bytes, string contentType)> _embedImageCache = [];


    public (ReadOnlyMemory<byte> bytes, string contentType) ReadEmbedImage(string imagePartRelId)
    {
        // A cache hit returns the same memory slice and content type as the first read.
        if (_embedImageCache.TryGetValue(imagePartRelId, out var tuple))
        {
            return tuple;
        }

        // Without a main document part, empty bytes and an empty content type are returned and
        // nothing is cached.
        if (document.MainDocumentPart is not { } mainPart)
        {
            return (ReadOnlyMemory<byte>.Empty, "");
        }

        var imagePart = mainPart.GetPartById(imagePartRelId);
        using var stream = imagePart.GetStream(FileMode.Open, FileAccess.Read);
        // The rented block may be longer than the stream, so only the first length bytes are
        // exposed.
        var buffer = MemoryPool<byte>.Shared.Rent((int)stream.Length).AddTo(_d);
        // Reads up to the stream length but does not throw if the stream ends early; length is the
        // count actually read.
        var length = stream.ReadAtLeast(buffer.Memory.Span, (int)stream.Length, throwOnEndOfStream: false);

        var memory = buffer.Memory[..length];

        _embedImageCache.Add(imagePartRelId, (memory, imagePart.ContentType));

        return (memory, imagePart.ContentType);
    }

    public string ReadEmbedImageAsDataScheme(string imagePartRelId)
    {
        var (bytes, contentType) = ReadEmbedImage(imagePartRelId);

        return ByteToDataConverter.ConvertToDataSource(bytes.Span, contentType);
    }

    public void Dispose()
    {
        _d.Dispose();
    }
}
