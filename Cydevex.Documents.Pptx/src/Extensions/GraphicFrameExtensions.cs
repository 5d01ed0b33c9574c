using System.Collections.Generic;
using System.Runtime.Serialization;
using DocumentFormat.OpenXml.Presentation;
using Microsoft.Extensions.Logging;
using Cydevex.Extensions.Logging;
using Cydevex.SourceGenerators.Logging;

namespace Cydevex.Documents.Pptx.Extensions;

/// <summary>
/// Provides extension utilities for the <see cref="DocumentFormat.OpenXml.Presentation.GraphicFrame"/> type.<br />
/// Includes methods for accessing non-visual drawing properties and extracting paragraph-level text content from graphic frames.
/// </summary>
[Logging]
public static class GraphicFrameExtensions
{
    /// <param name="frame"><see cref="GraphicFrame"/> instance</param>
    extension(GraphicFrame frame)
    {
        /// <summary>
        /// Gets the unique identifier of the shape's non-visual drawing properties.
        /// </summary>
        /// <returns>The decimal value of the shape's ID.</returns>
        public uint? Id()
        {
            // Each link may be absent in a frame, so the chain yields null rather than throwing;
            // an ID of zero is still returned as a value.
            return frame.NonVisualGraphicFrameProperties?.NonVisualDrawingProperties?.Id?.Value;
        }

        /// <summary>
        /// Extracts all text content from the graphic frame, partitioned by paragraphs.<br />
        /// This method returns a sequence of strings, where each string represents the combined content of all text runs<br />
        /// within a single paragraph.<br />
        /// Paragraphs are processed in document order; no implicit newlines are added between them.
        /// </summary>
        /// <returns>
        /// An IEnumerable{String} containing the aggregated text of each paragraph within the graphic frame.
        /// </returns>
        public IEnumerable<string> TextsPerParagraph()
        {
            // Paragraph splitting comes from the shared descendant helper; results keep document
            // order, and a frame without paragraphs yields an empty sequence.
            return frame.GetTextDescendantsPerParagraph();
        }
    }
    
    /// <summary>
    /// The logger is static process state, so it is kept out of data-contract serialization; its
    /// name matches the Logging attribute default.
    /// </summary>
    [IgnoreDataMember]
    private static readonly ILogger StaticLogger = LogManager.CreateLogger(nameof(GraphicFrameExtensions));
}
