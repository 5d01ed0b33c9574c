using System.Linq;
using Cydevex.Extensions.Linq;
using Cydevex.Extensions.WPF.Converters;
using Cydevex.Voices.FS.Parameters;

namespace Cydevex.JukeDoX4.Voices.FS.Setting;

public sealed class LangParameterParseToListConverter : ValueConverterBase<LangParameterParse, System.Collections.IList>
{
    private static readonly System.Collections.Generic.IList<LangParameterParse> Values = System.Enum.GetValues<LangParameterParse>().ToList();

    public override System.Collections.IList ConvertCore(LangParameterParse value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // Every member whose bits are all set in value is listed, so a combined member shows up
        // next to its parts.
        return Values.Where(e => value.HasFlag(e)).ToList();
    }

    public override LangParameterParse ConvertBackCore(System.Collections.IList? value, System.Type targetType, object? parameter, System.Globalization.CultureInfo culture)
    {
        // The emptiness check is needed because Aggregate without a seed throws on an empty
        // sequence, so a null or empty selection maps to ATTS_D_SPL_AUTO (no flags) instead.
        return value.IsNullOrEmpty() ? LangParameterParse.ATTS_D_SPL_AUTO : value!.OfType<LangParameterParse>().Select(x => x).Aggregate((x, y) => x | y);
    }
}
