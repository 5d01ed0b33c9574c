/*
 * Passes a bound string through the DisplaySpace extension from Cydevex.Extensions.Text before
 * display. Converting back throws NotSupportedException.
 */
using Cydevex.Extensions.Text;

namespace Cydevex.Extensions.WPF.Converters;

public sealed class DisplaySpaceStringConverter : ValueConverterBase<string, string>
{
    public override string ConvertCore(string value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        return value.DisplaySpace();
    }

    public override string ConvertBackCore(string value, Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        throw new NotSupportedException();
    }
}
