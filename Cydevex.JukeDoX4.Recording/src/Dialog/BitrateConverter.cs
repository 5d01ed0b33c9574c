/*
 * Converts an integer bitrate to thousands for display and back, for example 128000 to 128.0.
 */
using Cydevex.Extensions.WPF.Converters;
using System.Globalization;

namespace Cydevex.JukeDoX4.Recording.Dialog;

public sealed class BitrateConverter : ValueConverterBase<int, double>
{
    public override double ConvertCore(int value, Type targetType, object parameter, CultureInfo culture)
    {
        return value / 1000.0;
    }

    public override int ConvertBackCore(double value, Type targetType, object parameter, CultureInfo culture)
    {
        // The fraction is truncated before scaling, so 128.9 comes back as 128000.
        return ((int)value) * 1000;
    }
}
