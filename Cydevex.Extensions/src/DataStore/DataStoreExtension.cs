/*
 * Lets callers work on an IDataStore directly by forwarding Find, Add, Remove, Upsert and Replace
 * to the store's set for the entry's type.
 */
using System.Diagnostics.CodeAnalysis;

namespace Cydevex.Extensions.DataStore
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public static class DataStoreExtension
    {
        /// <summary>
        /// The set is chosen by the static type T, not by the runtime type of entry. The result is
        /// nullable, and callers here treat null as not stored.
        /// </summary>
        public static T? Find<T>(this IDataStore self, T entry)
            where T : class, IDataStoreItem
        {
            return self.Set<T>().Find(entry);
        }

        public static void Add<T>(this IDataStore self, T entry)
            where T : class, IDataStoreItem
        {
            self.Set<T>().Add(entry);
        }

        public static void Remove<T>(this IDataStore self, T entry)
            where T : class, IDataStoreItem
        {
            self.Set<T>().Remove(entry);
        }

        public static void Upsert<T>(this IDataStore self, T entry)
            where T : class, IDataStoreItem
        {
            self.Set<T>().Upsert(entry);
        }

        public static void Replace<T>(this IDataStore self, T entry)
            where T : class, IDataStoreItem
        {
            self.Set<T>().Replace(entry);
        }
    }
}
