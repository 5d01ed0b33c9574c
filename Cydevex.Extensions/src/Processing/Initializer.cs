/*
 * Registers LockProcessService as the single shared ILockProcessService and hands back the
 * caller's own collection type so registration calls can be chained.
 */
using Microsoft.Extensions.DependencyInjection;

namespace Cydevex.Extensions.Processing;

public static class Initializer
{
    public static TServiceCollection AddLockProcess<TServiceCollection>(this TServiceCollection collection)
        where TServiceCollection : IServiceCollection
    {
        collection.AddSingleton<ILockProcessService, LockProcessService>();

        return collection;
    }
}
