/*
 * Converts reading text for WPF bindings. The forward direction passes the string through
 * unchanged. ConvertBack normalizes what the user typed through ConvertReading.
 */
using Cydevex.Extensions.MorphologicalAnalysis;
using Cydevex.Extensions.MorphologicalAnalysis.Option;
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Voices.FS.Dictionary;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

public sealed class FineSpeechReadingConverter : ValueConverterBase<string, string>
{
    public override string ConvertCore(string? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value!;

    public override string ConvertBackCore(string? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => ConvertReading(value!);

    public static string ConvertReading(string value)
    {
        // When validation returns an empty result, the value is kept as is. Otherwise it is
        // converted to a local katakana reading, and that reading is then passed through
        // FsUserDicConverter.
        if (ReadingValidator.Validate(value).IsEmpty())
            return value;

        var option = new YomiganaConversionOptions
        {
            Target = YomiganaTarget.Local,
            Mode = YomiganaMode.Katakana
        };

        var reading = YomiganaConverter.ToReading(value, option);

        return FsUserDicConverter.ConvertReading(reading);
    }
}
