/*
 * Record pairing an element id with its gathered text.
 */
namespace Cydevex.Documents.EPUB3.Content;

public sealed record TextById(string Id, string Text);
