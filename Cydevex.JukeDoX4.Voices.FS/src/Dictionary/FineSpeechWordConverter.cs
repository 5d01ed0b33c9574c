/*
 * Shows the stored word unchanged. On ConvertBack, it rewrites the edited input through
 * FsUserDicConverter.ConvertWord before the value reaches the binding source.
 */
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Voices.FS.Dictionary;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

public sealed class FineSpeechWordConverter : ValueConverterBase<string, string>
{
    public override string ConvertCore(string? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => value!;

    public override string ConvertBackCore(string? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
        => FsUserDicConverter.ConvertWord(value!);
}
