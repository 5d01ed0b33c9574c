/*
 * A product grade: a name plus a read-only list of feature entries.
 */
namespace Cydevex.Extensions.Authentication;

public interface IProductGrade
{
    /// <summary>
    /// グレード名
    /// </summary>
    string Name { get; }

    IReadOnlyList<IFunction> Functions { get; }
}
