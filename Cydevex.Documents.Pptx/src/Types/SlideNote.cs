/*
 * Pairs a slide id with its note text as an immutable value.
 */
namespace Cydevex.Documents.Pptx.Types;

public sealed record SlideNote(uint SlideId, string Note);
