using System.Reactive.Concurrency;
using System.Runtime.CompilerServices;
using Reactive.Bindings;

namespace JukeDoX4.Tests;

internal static class TestSetup
{
    // ReactiveProperty posts its "OnScheduler" changes through the scheduler it first captures; the
    // tests have no UI thread, so those changes run at once.
    [ModuleInitializer]
    internal static void Initialize() => ReactivePropertyScheduler.SetDefault(ImmediateScheduler.Instance);
}
