/*
 * Wraps the SDK's save of a presentation so that a failed save is logged before the exception
 * reaches the caller. The static logger here is also used by the BGM and note editing methods.
 */
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Drawing;
using DocumentFormat.OpenXml.Office2010.PowerPoint;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Presentation;
using EastAsianWidthDotNet;
using Cydevex.Documents.Pptx.Extensions;
using Cydevex.Documents.Pptx.Types;
using Cydevex.Extensions;
using Cydevex.Extensions.Logging;
using ZLogger;
using SlidePart = DocumentFormat.OpenXml.Packaging.SlidePart;
using StringValue = DocumentFormat.OpenXml.StringValue;
using Text = DocumentFormat.OpenXml.Drawing.Text;

namespace Cydevex.Documents.Pptx.Editing;

[SourceGenerators.Logging.Logging("StaticLogger", "_logger")]
public static partial class PresentationDocumentEditingExtensions
{
    [IgnoreDataMember]
    static readonly Microsoft.Extensions.Logging.ILogger StaticLogger = Cydevex.Extensions.Logging.LogManager.CreateLogger(nameof(PresentationDocumentEditingExtensions));

    public static void Save(this PresentationDocument pptx)
    {
        try
        {
            // C# picks an instance method over an extension method of the same name, so this calls
            // the SDK's own Save and does not recurse.
            pptx.Save();
        }
        catch (Exception e)
        {
            StaticLogger.OnError()?.ZLogError(e, $"{e.Message}");

            // The bare throw rethrows the same exception with its original stack trace, so logging
            // does not swallow the failure.
            throw;
        }
    }

}
