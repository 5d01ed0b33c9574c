using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.Visuals;

/// <summary>
/// Utilities for color for System.Drawing.Color.
/// </summary>
[SuppressMessage("", "CA1062")]
public static class ColorUtility
{
    /// <summary>
    /// Gets brightness from RGB.
    /// </summary>
    /// <param name="r">Red.</param>
    /// <param name="g">Green.</param>
    /// <param name="b">Blue.</param>
    /// <returns>Brightness.</returns>
    public static byte GetBrightness(byte r, byte g, byte b) => Convert.ToByte((r * 299 + g * 587 + b * 114) / 1000);

    /// <summary>
    /// Gets hue degrees from RGB.
    /// </summary>
    /// <param name="r">Red.</param>
    /// <param name="g">Green.</param>
    /// <param name="b">Blue.</param>
    /// <returns>Hue degree.</returns>
    /// <exception cref="ArgumentException">.</exception>
    public static unsafe int GetHue(byte r, byte g, byte b)
    {
        // A grey has no hue, and here the maximum equals the minimum, so the divisions below would
        // be 0/0. Return 0 before reaching them.
        if (r.Equals(g) && g.Equals(b))
        {
            return 0;
        }

        // The channels are held as floats so the channel differences divide into a fractional
        // ratio instead of truncating to an integer.
        var rgbLine = stackalloc float[] { r, g, b };
        var rgbArray = new Span<float>(rgbLine, 3);

        // The comparisons are strict, so on a tie the earliest channel keeps the index. For
        // example, (255, 255, 0) takes red as the maximum and gives 60 * (255 - 0) / 255 = 60.
        var maxIndex = 0;
        var minIndex = 0;
        for (var i = 1; i < rgbArray.Length; i++)
        {
            if (rgbArray[i] < rgbArray[minIndex])
            {
                minIndex = i;
            }

            if (rgbArray[i] > rgbArray[maxIndex])
            {
                maxIndex = i;
            }
        }

        // Each branch offsets by the sector of the dominant channel. For example, (0, 128, 255)
        // has blue as the maximum and red as the minimum, which gives 60 * (0 - 128) / 255 + 240 =
        // 209.9.
        var hue = maxIndex switch
        {
            0 => 60f * ((rgbArray[1] - rgbArray[2]) / (rgbArray[maxIndex] - rgbArray[minIndex])),
            1 => (60f * ((rgbArray[2] - rgbArray[0]) / (rgbArray[maxIndex] - rgbArray[minIndex]))) + 120,
            2 => (60f * ((rgbArray[0] - rgbArray[1]) / (rgbArray[maxIndex] - rgbArray[minIndex]))) + 240,
            _ => throw new ArgumentException(),
        };

        // Only the red branch can go negative. For example, (255, 0, 128) gives -30.1, which
        // becomes 329.9 and rounds to 330.
        for (; hue < 0; hue += 360)
        {
        }

        return Convert.ToInt32(hue);
    }

    /// <summary>
    /// Gets saturation from RGB.
    /// </summary>
    /// <param name="r">Red.</param>
    /// <param name="g">Green.</param>
    /// <param name="b">Blue.</param>
    /// <returns>Saturation.</returns>
    public static unsafe float GetSaturation(byte r, byte g, byte b)
    {
        // Greys, including black, have zero saturation. This also avoids dividing by a zero
        // maximum below.
        if (r.Equals(g) && g.Equals(b))
        {
            return 0;
        }

        var rgbLine = stackalloc float[] { r, g, b };
        var rgbArray = new Span<float>(rgbLine, 3);

        var maxIndex = 0;
        var minIndex = 0;
        for (var i = 1; i < rgbArray.Length; i++)
        {
            if (rgbArray[i] < rgbArray[minIndex])
            {
                minIndex = i;
            }

            if (rgbArray[i] > rgbArray[maxIndex])
            {
                maxIndex = i;
            }
        }

        // The result is between 0 and 1. For example, (255, 128, 0) gives (255 - 0) / 255 = 1.
        return (rgbArray[maxIndex] - rgbArray[minIndex]) / rgbArray[maxIndex];
    }

    /// <summary>
    /// Gets value from RGB.
    /// </summary>
    /// <param name="r">Red.</param>
    /// <param name="g">Green.</param>
    /// <param name="b">Blue.</param>
    /// <returns>Value.</returns>
    public static unsafe float GetValue(byte r, byte g, byte b)
    {
        var rgbLine = stackalloc byte[] { r, g, b };
        var rgbArray = new Span<byte>(rgbLine, 3);

        var maxIndex = 0;
        for (var i = 1; i < rgbArray.Length; i++)
        {
            if (rgbArray[i] > rgbArray[maxIndex])
            {
                maxIndex = i;
            }
        }

        // The value is the brightest channel scaled to the range 0 to 1.
        return rgbArray[maxIndex] / 255f;
    }

    /// <summary>
    /// Rotates hue.
    /// </summary>
    /// <param name="hue">Hue.</param>
    /// <param name="degree">Degree to rotation.</param>
    /// <returns>Rotated hue.</returns>
    public static int RotateHue(int hue, int degree)
    {
        // The result is wrapped into 0..360 inclusive, so 360 stays 360. For example, 350 + 20 =
        // 370 becomes 10.
        var result = hue + degree;
        for (; result > 360; result -= 360)
        {
        }

        for (; result < 0; result += 360)
        {
        }

        return result;
    }

    /// <summary>
    /// Rotates hue.
    /// </summary>
    /// <param name="r">Red.</param>
    /// <param name="g">Green.</param>
    /// <param name="b">Blue.</param>
    /// <param name="degree">Degree to rotation.</param>
    /// <returns>Rotated RGB.</returns>
    public static (byte r, byte g, byte b) RotateHue(byte r, byte g, byte b, int degree)
    {
        // The hue is rounded to whole degrees, so a round trip can shift the colour slightly.
        var (h, s, v) = GetHsv(r, g, b);

        return GetRgb(RotateHue(h, degree), s, v);
    }

    /// <summary>
    /// Gets RGB from HSV.
    /// </summary>
    /// <param name="hue">Hue.</param>
    /// <param name="s">Saturation.</param>
    /// <param name="v">Value.</param>
    /// <returns>Triplet of byte(RGB).</returns>
    /// <exception cref="ArgumentException">.</exception>
    public static (byte r, byte g, byte b) GetRgb(int hue, float s, float v)
    {
        // The floor comes first because Convert.ToByte rounds instead of truncating. A v above 1
        // overflows and throws. For example, v = 1 and s = 0.5 give max 255 and min 255 - 127 =
        // 128, because s * 255 is floored to 127 before scaling.
        var max = Convert.ToByte(Math.Floor(v * 255));
        var min = Convert.ToByte(max - (Math.Floor(s * 255) / 255 * max));

        for (; hue > 360; hue -= 360)
        {
        }

        for (; hue < 0; hue += 360)
        {
        }

        // In each 60-degree sector, one channel sits at max and one at min. The third channel is
        // interpolated linearly between them.
        if (hue is >= 0 and < 60)
        {
            return (max, FloorToByte((hue / 60.0f * (max - min)) + min), min);
        }

        if (hue is >= 60 and < 120)
        {
            return (FloorToByte(((120 - hue) / 60.0f * (max - min)) + min), max, min);
        }

        if (hue is >= 120 and < 180)
        {
            return (min, max, FloorToByte(((hue - 120) / 60.0f * (max - min)) + min));
        }

        if (hue is >= 180 and < 240)
        {
            return (min, FloorToByte(((240 - hue) / 60.0f * (max - min)) + min), max);
        }

        if (hue is >= 240 and < 300)
        {
            return (FloorToByte(((hue - 240) / 60.0f * (max - min)) + min), min, max);
        }

        // A hue of 360 is included here and gives the same (max, min, min) as 0.
        if (hue is >= 300 and <= 360)
        {
            return (max, min, FloorToByte(((360 - hue) / 60.0f * (max - min)) + min));
        }

        // The loops above always leave the hue in 0..360, so every value falls into one of the
        // sectors.
        throw new ArgumentException();
    }

    /// <summary>
    /// Gets HSV from RGB.
    /// </summary>
    /// <param name="r">Red.</param>
    /// <param name="g">Green.</param>
    /// <param name="b">Blue.</param>
    /// <returns>RGB.</returns>
    public static (int hue, float saturation, float value) GetHsv(byte r, byte g, byte b)
    {
        var h = GetHue(r, g, b);
        var s = GetSaturation(r, g, b);
        var v = GetValue(r, g, b);
        return (h, s, v);
    }

    /// <summary>
    /// Gets relative luminance of a RGB color.
    /// </summary>
    /// <param name="r">Red.</param>
    /// <param name="g">Green.</param>
    /// <param name="b">Blue.</param>
    /// <returns>Relative luminance.</returns>
    public static double GetRelativeLuminance(byte r, byte g, byte b)
    {
        var rs = r / 255.0;
        var gs = g / 255.0;
        var bs = b / 255.0;

        // This linearises the sRGB channel as in the WCAG relative luminance formula. Values at or
        // below the threshold use the linear segment.
        var rl = rs <= 0.03928 ? rs / 12.92f : Math.Pow((rs + 0.055) / 1.055, 2.4);
        var rg = gs <= 0.03928 ? gs / 12.92f : Math.Pow((gs + 0.055) / 1.055, 2.4);
        var rb = bs <= 0.03928 ? bs / 12.92f : Math.Pow((bs + 0.055) / 1.055, 2.4);

        // These are the Rec. 709 channel weights, and they sum to 1, so the result lies in 0..1.
        return (0.2126 * rl) + (0.7152 * rg) + (0.0722 * rb);
    }

    /// <summary>
    /// Gets brightness difference of RGB colors.
    /// </summary>
    /// <param name="brightnessX">Brightness X.</param>
    /// <param name="brightnessY">Brightness Y.</param>
    /// <returns>Brightness difference.</returns>
    public static byte GetBrightDifference(byte brightnessX, byte brightnessY)
        => Convert.ToByte(Math.Max(brightnessX, brightnessY) - Math.Min(brightnessX, brightnessY));

    /// <summary>
    /// Gets luminance contrast of RGB colors.
    /// </summary>
    /// <param name="relativeLuminanceX">Luminance X.</param>
    /// <param name="relativeLuminanceY">Luminance Y.</param>
    /// <returns>Luminance contrast.</returns>
    public static double GetLuminanceContrast(double relativeLuminanceX, double relativeLuminanceY)
        => (Math.Max(relativeLuminanceX, relativeLuminanceY) + 0.05) / (Math.Min(relativeLuminanceX, relativeLuminanceY) + 0.05);

    /// <summary>
    /// Gets color difference of RGB.
    /// </summary>
    /// <param name="rx">Red.</param>
    /// <param name="gx">Green.</param>
    /// <param name="bx">Blue.</param>
    /// <param name="ry">Red.</param>
    /// <param name="gy">Green.</param>
    /// <param name="by">Blue.</param>
    /// <returns>Color difference.</returns>
    public static int GetColorDifference(byte rx, byte gx, byte bx, byte ry, byte gy, byte by)
    {
        // Subtracting the smaller value from the larger keeps each difference non-negative within
        // a byte. The sum can reach 765, so it is returned as an int.
        static byte Diff(byte x, byte y) => Convert.ToByte(Math.Max(x, y) - Math.Min(x, y));
        return Diff(rx, ry) + Diff(gx, gy) + Diff(bx, by);
    }

    /// <summary>
    /// The value is floored first so that Convert.ToByte does not round up. Values outside 0..255
    /// throw.
    /// </summary>
    internal static byte FloorToByte(float value) => Convert.ToByte(Math.Floor(value));
}
