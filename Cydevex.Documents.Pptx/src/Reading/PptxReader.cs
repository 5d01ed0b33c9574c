/*
 * Opens a PowerPoint package read-only over a caller's stream and exposes it. Disposing the reader
 * also disposes the package and the stream.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using Microsoft.Extensions.Logging;
using Cydevex.Documents.Metadata.CoreProperties;
using Cydevex.Documents.Metadata.DC;
using Cydevex.Documents.OpenXml;
using Cydevex.Extensions.Logging;
using RelId = string;

namespace Cydevex.Documents.Pptx.Reading;

[Cydevex.SourceGenerators.Disposable.Disposable("_d")]
[Cydevex.SourceGenerators.Logging.Logging("StaticLogger", "_logger")]
public partial class PptxReader : IDisposable
{
    public PptxReader(Stream stream)
    {
        _stream = stream;
        // Opening with false for editable and AutoSave off keeps the package from writing back to
        // the stream.
        PresentationDocument = PresentationDocument.Open(_stream, false, new OpenSettings { AutoSave = false });
    }

    private readonly Stream _stream;

    public PresentationDocument PresentationDocument { get; }

    #region Implement of IDisposable

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        // Repeated Dispose calls return here, so the package and stream are released at most once.
        if (disposedValue)
        {
            return;
        }


        // The finalizer passes false, so managed objects are left alone on that path.
        if (disposing)
        {
            OnManagedResourceDisposing();
            _d.Dispose();
        }

        disposedValue = true;
    }

    private void OnManagedResourceDisposing()
    {
        // The package is closed before the stream it reads from; callers lose the stream too.
        PresentationDocument.Dispose();
        _stream.Dispose();
    }

    ~PptxReader()
    {
        Dispose(false);
    }

    #endregion
}
