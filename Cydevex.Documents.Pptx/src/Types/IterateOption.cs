/*
 * Lists three iteration choices; None comes first, so it is the enum's default value.
 */
namespace Cydevex.Documents.Pptx.Types
{
    public enum IterateOption
    {
        None,
        Absolute,
        Percentage,
    }
}
