/*
 * Converts a collection to true when it holds at least one item and to false when it is empty;
 * converting back throws InvalidOperationException.
 */
using System.Collections;
using System.Globalization;

namespace Cydevex.Extensions.WPF.Converters;

public sealed class CollectionHasItemConverter : ValueConverterBase<ICollection, bool>
{
    public override bool ConvertCore(ICollection value, Type targetType, object parameter, CultureInfo culture) => value.Count > 0;

    public override ICollection ConvertBackCore(bool value, Type targetType, object parameter, CultureInfo culture) => throw new InvalidOperationException();
}
