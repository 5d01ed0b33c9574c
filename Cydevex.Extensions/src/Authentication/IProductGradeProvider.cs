/*
 * Exposes the current product grade as a read-only reactive property, covariant in the grade type.
 */
using Reactive.Bindings;

namespace Cydevex.Extensions.Authentication;

public interface IProductGradeProvider<out TProductGrade> where TProductGrade : class, IProductGrade
{
    IReadOnlyReactiveProperty<TProductGrade> ProductGrade { get; }
}
