/*
 * Shares one data store among all open contexts. The first Open creates the store, and each
 * context's Dispose hands it back. Closing the last context saves if that context asks to, then
 * disposes the store and clears Current so the next Open builds a new one. One lock guards Current
 * and the context set, under the rule that Current is set exactly when at least one context is
 * open.
 */
namespace Cydevex.Extensions.DataStore
{
    public abstract class DataStoreProvider<TDataStore> : IDataStoreProvider
        where TDataStore : class, IDataStore
    {
        // ReSharper disable once MemberCanBePrivate.Local
        protected abstract TDataStore CreateDataStore();

        public TDataStore? Current
        {
            get;
            private set;
        }

        public bool Opening => Current is not null;

        private readonly object _lock = new();

        private HashSet<DataStoreContext> Contexts { get; } = new();

        public IDataStoreContext Open(bool saveOnClose = true)
        {
            lock (_lock)
            {
                // Both checks enforce that rule and throw if it has been broken.
                if (Current is not null && Contexts.IsEmpty())
                {
                    throw new InvalidOperationException("データストアのキャッシュが存在するのに、コンテキストが空");
                }

                if (Current is null && Contexts.Any())
                {
                    throw new InvalidOperationException("データストアのキャッシュが存在しないのに、コンテキストが空でない");
                }

                // ReSharper disable once ConditionIsAlwaysTrueOrFalse
                // ReSharper disable once ConditionIsAlwaysTrueOrFalseAccordingToNullableAPIContract
                Current ??= CreateDataStore();

                // Contexts have no custom equality, so each Open adds a distinct entry even when
                // they share the same store.
                var dataStoreContext = new DataStoreContext(this, Current, saveOnClose);
                Contexts.Add(dataStoreContext);
                return dataStoreContext;
            }
        }

        private void Close(DataStoreContext dataStoreContext)
        {
            lock (_lock)
            {
                // A context whose store is no longer Current changes nothing, for example one
                // disposed a second time after its store was closed.
                if (Current != dataStoreContext.Current)
                {
                    // ゴーストだった
                    return;
                }

                Contexts.Remove(dataStoreContext);
                // 最後のコンテキストだった
                if (Contexts.IsEmpty())
                {
                    // コンテキストが空のうちにキャッシュを閉じる
                    try
                    {
                        // Saving follows the flag of the last context to close, not of the one
                        // that opened the store.
                        if (dataStoreContext.SaveOnClose)
                        {
                            Current.SaveChanges();
                        }
                    }
                    finally
                    {
                        // The finally block disposes and clears the store even when saving throws.
                        Current.Dispose();
                        Current = null;
                    }
                }
            }
        }

        private sealed class DataStoreContext(
            DataStoreProvider<TDataStore> provider,
            TDataStore dataStore,
            bool saveOnClose)
            : IDataStoreContext
        {
            public bool SaveOnClose { get; set; } = saveOnClose;

            public void Dispose()
            {
                provider.Close(this);
            }

            public IDataStore Current { get; } = dataStore;
        }
    }
}
