/*
 * Publishes the available hardware IDs as a read-only observable list for subscribers.
 */
using Cydevex.Extensions.Collections.ObjectModel;

namespace Cydevex.Extensions.Diagnostics;

/// <summary>
/// ハードウェアIdを提供する責務
/// </summary>
public interface IHardwareIdProvider
{
    IReadonlyObservableList<HardwareId> Values { get; }
}
