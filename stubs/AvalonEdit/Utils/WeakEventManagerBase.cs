// Stand-in for the package AvalonEdit (not served here): a typed base for weak event managers.
using System.Windows;

namespace ICSharpCode.AvalonEdit.Utils;

public abstract class WeakEventManagerBase<TManager, TEventSource> : WeakEventManager
    where TManager : WeakEventManagerBase<TManager, TEventSource>, new()
    where TEventSource : class
{
    /// <summary>
    /// This stub has no RemoveListener, which AvalonEdit's base offers beside AddListener.
    /// </summary>
    public static void AddListener(TEventSource source, IWeakEventListener listener)
    {
        CurrentManager.ProtectedAddListener(source, listener);
    }

    protected static TManager CurrentManager
    {
        get
        {
            var managerType = typeof(TManager);
            if (GetCurrentManager(managerType) is not TManager manager)
            {
                manager = new TManager();
                SetCurrentManager(managerType, manager);
            }

            return manager;
        }
    }

    protected sealed override void StartListening(object source) => StartListening((TEventSource)source);

    protected sealed override void StopListening(object source) => StopListening((TEventSource)source);

    protected abstract void StartListening(TEventSource source);

    protected abstract void StopListening(TEventSource source);
}
