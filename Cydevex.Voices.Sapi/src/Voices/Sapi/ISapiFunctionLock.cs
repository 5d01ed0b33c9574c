/*
 * Adds to IAvailability a read-only reactive boolean flag named Enabled.
 */
using Reactive.Bindings;
using Cydevex.Extensions.Modularity;
using System.Speech.Synthesis;

namespace Cydevex.Voices.Sapi;

public interface ISapiFunctionLock : IAvailability
{
    ReadOnlyReactivePropertySlim<bool> Enabled { get; }
}
