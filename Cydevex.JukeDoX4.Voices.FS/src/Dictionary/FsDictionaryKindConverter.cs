/*
 * Binds UserDicWordKind to text. The forward direction uses ToDisplayString, and ConvertBack
 * parses the edited string with FromDisplayString, so the two must agree for a kind to round-trip.
 */
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Voices.FS.Dictionary;
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.JukeDoX4.Voices.FS.Dictionary;

public sealed class FsDictionaryKindConverter : ValueConverterBase<UserDicWordKind, string>
{
    public override string ConvertCore(UserDicWordKind value, System.Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
        => value.ToDisplayString();

    /// <summary>
    /// The null-forgiving operator only silences the compiler, so a null string is passed straight
    /// to FromDisplayString.
    /// </summary>
    public override UserDicWordKind ConvertBackCore(string? value, System.Type targetType, object? parameter,
        System.Globalization.CultureInfo culture)
        => value!.FromDisplayString();
}
