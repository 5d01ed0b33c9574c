/*
 * Supplies a shared IAvailability whose Available is the shared AlwaysTrueReactiveProperty
 * instance, so modules with no availability condition can reuse one object.
 */
using Reactive.Bindings;

namespace Cydevex.Extensions.Modularity;

public sealed class AlwaysTrueAvailability: IAvailability
{
    #region Public & Private & Protected Static Field

    public static IAvailability Instance { get; } = new AlwaysTrueAvailability();

    #endregion

    #region IAvailability Members

    public IReadOnlyReactiveProperty<bool> Available { get; } = Reactive.AlwaysTrueReactiveProperty.Instance;

    #endregion
}
