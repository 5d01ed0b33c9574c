/*
 * Disposable holder that exposes the currently opened data store as Current.
 */
namespace Cydevex.Extensions.DataStore;

public interface IDataStoreContext : IDisposable
{
    IDataStore Current { get; }
}
