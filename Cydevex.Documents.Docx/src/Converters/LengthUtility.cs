/*
 * Converts English Metric Units to points at 12700 EMU per point, so 914400 EMU gives 72 pt.
 */
namespace Cydevex.Documents.Docx.Converters;

public static class LengthUtility
{
    public static double EmuToPt(long x) => x / 12700.0;
}
