/*
 * Holds one piece of extracted text with its optional chapter name and level.
 */
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;

using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using AngleSharp.Io;
using AngleSharp.Xml.Parser;

namespace Cydevex.Documents.EPUB2;


public sealed record Epub2Text (string? ChapterName, int? ChapterLevel, string Text);
