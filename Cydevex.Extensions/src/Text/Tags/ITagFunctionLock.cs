/*
 * Availability contract extended with a reactive flag for whether tags should be ignored.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;

namespace Cydevex.Extensions.Text.Tags;

/// <summary>
/// タグ機能のロックなどを法人向けにロックする機能を実装する場合に使用する責務
/// </summary>
public interface ITagFunctionLock : IAvailability
{
    IReadOnlyReactiveProperty<bool> IgnoreTag { get; }
}
