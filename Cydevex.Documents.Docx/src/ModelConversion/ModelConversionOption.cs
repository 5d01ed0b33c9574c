/*
 * Holds model-conversion settings: an optional image directory and a hyperlink mode.
 */
using CommunityToolkit.Diagnostics;
using Cydevex.Extensions.IO;
 

namespace Cydevex.Documents.Docx.ModelConversion;

public sealed record ModelConversionOption
{
    public DirectoryPath? ImageDirectory { get; init; }

    public HyperLinkMode HyperLink { get; init; } = HyperLinkMode.ShowInSquareBracket;

    /// <summary>
    /// Shared instance with no image directory and the ShowInSquareBracket hyperlink mode.
    /// </summary>
    public static ModelConversionOption Default = new ModelConversionOption();
}
