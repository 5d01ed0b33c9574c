/*
 * Resolves an img element's src against its base URI into an image reference, returning null when
 * no element is given.
 */
using AngleSharp.Dom;

namespace Cydevex.Documents.NCX;

public sealed record NcxImage(Uri Source)
{
    public static NcxImage? Parse(IElement? img)
    {
        if (img is null)
        {
            return null;
        }

        string? src  = img.GetAttribute("src");
        Uri     src1 = new Uri(new Uri(img.BaseUri!), src);
        return new NcxImage(src1);
    }
}
