/*
 * Passes a text reading unit's original token segments to the document context for highlighting,
 * one call each, and passes reset straight through.
 */
using Microsoft.Extensions.Primitives;
using Cydevex.Documents.Editor;
using Cydevex.Voices.Playback;

namespace Cydevex.JukeDoX4.Playback.LowLevel.Text;

public sealed class TextPlayDisplayService : IPlayDisplayService
{
    private readonly ITextDocumentContext _service;
    private readonly PlayParameter _parameter;

    public TextPlayDisplayService(ITextDocumentContext service, PlayParameter parameter) {
        _service = service;
        _parameter = parameter;
    }

    public void SetHighlight(IReadingUnit readingUnit) {
        // Units of any other type highlight nothing.
        if (readingUnit is TextReadingUnit unit) {
            foreach (var readingToken in unit.HighlightTokens) {
                var stringSegment = readingToken.StringSegment;
                // Trimming narrows the segment so that surrounding whitespace is not highlighted.
                if (_parameter.TrimReading)
                    stringSegment = stringSegment.Trim();
                _service.SetHighlight(stringSegment);
            }
        }
    }

    public void ResetHighlight() {
        _service.ResetHighlight();
    }
}
