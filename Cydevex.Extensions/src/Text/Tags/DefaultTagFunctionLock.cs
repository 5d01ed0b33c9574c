/*
 * Supplies the shared AlwaysTrue and AlwaysFalse reactive property instances for Available and
 * IgnoreTag, so no per-instance state is created.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;
using Cydevex.Extensions.Reactive;

namespace Cydevex.Extensions.Text.Tags;

public sealed class DefaultTagFunctionLock : ITagFunctionLock
{
    public IReadOnlyReactiveProperty<bool> Available { get; } = AlwaysTrueReactiveProperty.Instance;

    public IReadOnlyReactiveProperty<bool> IgnoreTag { get; } = AlwaysFalseReactiveProperty.Instance;
}
