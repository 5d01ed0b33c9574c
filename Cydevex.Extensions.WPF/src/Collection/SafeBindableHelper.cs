using System.Collections;
using System.Windows.Data;

namespace Cydevex.Extensions.WPF.Collection;

public static class SafeBindableHelper
{
    /// <summary>
    /// コレクションを別スレッドから変更してもバインドできるようにします。
    /// </summary>
    /// <remarks>
    /// WPF reads the collection under its SyncRoot (or a lock of its own when it has none) and
    /// moves change notifications raised on other threads to the UI thread. Returns the same
    /// collection.
    /// </remarks>
    public static T MakeSafeBindable<T>(this T self) where T : class, IEnumerable
    {
        var lockObject = self is ICollection collection ? collection.SyncRoot : new object();
        BindingOperations.EnableCollectionSynchronization(self, lockObject);
        return self;
    }
}
