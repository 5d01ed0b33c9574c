/*
 * Record pairing a ruby's base text with its annotation text.
 */
using Cydevex.Documents.DataModel.Ruby;

namespace Cydevex.Documents.EPUB3.Content;

public sealed record Epub3Ruby(string RubyBase, string RubyContent) : IRuby;
